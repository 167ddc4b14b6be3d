namespace __XamlGeneratedCode__ {
    using System.ComponentModel;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Devices;

    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\Styles.xaml")]
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class __Type4FA222AC98670C5B : global::Microsoft.Maui.Controls.ResourceDictionary {

        /// <summary>
        /// Public and parameterless so that markup which merges this dictionary can create it.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public __Type4FA222AC98670C5B() {
            // This fills the dictionary from Styles.xaml. Without it, the dictionary stays empty
            // and no control receives these shared styles.
            this.InitializeComponent();
        }
    }
}
