using System.Globalization;
using CyveLia.Resources.Language;

namespace CyveLia.Service;

/// <summary>
/// Setting the culture sets it for this thread, for new threads and for the text resources.
/// </summary>
public class Localize : ILocalize
{
  public CultureInfo CurrentCultureInfo
  {
    get => CultureInfo.CurrentUICulture;
    set
    {
      CultureInfo.CurrentCulture = value;
      CultureInfo.CurrentUICulture = value;
      CultureInfo.DefaultThreadCurrentCulture = value;
      CultureInfo.DefaultThreadCurrentUICulture = value;
      LanguageResource.Culture = value;
    }
  }

  public string SystemDecimalSeperator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
}
