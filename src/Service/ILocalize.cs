using System.Globalization;

namespace CyveLia.Service;

/// <summary>
/// The culture the app shows its texts and numbers in.
/// </summary>
public interface ILocalize
{
  CultureInfo CurrentCultureInfo { get; set; }
  string SystemDecimalSeperator { get; }
}
