using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Gives the text of a resource key in the current language, when the view is built.
    /// </summary>
    [ContentProperty(nameof(Text))]
    [AcceptEmptyServiceProvider]
    public class TextResourceExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => LanguageHelper.GetStringFromKey(Text);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
