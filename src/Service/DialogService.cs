/*
 * Shows alerts on the application's current main page and reports the outcome through an optional
 * callback. One-button messages and errors, which show only the exception's Message, pass true.
 * The two-button form passes true for confirm and false for cancel.
 */
namespace CyveLia.Service;

internal class DialogService : IDialogService
{
  public async Task ShowErrorAsync(string title, Exception error, string buttonText, Action<bool>? closeAction)
    => await ShowMessageAsync(title, error.Message, buttonText, closeAction);

  public async Task ShowMessageAsync(string title, string message, string buttonText, Action<bool>? closeAction)
  {
    await Application.Current.MainPage.DisplayAlert(title, message, buttonText);
    closeAction?.Invoke(true);
  }

  public async Task ShowMessageAsync(string title,
    string message,
    string buttonConfirmText,
    string buttonCancelText,
    Action<bool>? closeAction)
  {
    var result = await Application.Current.MainPage.DisplayAlert(title, message, buttonConfirmText, buttonCancelText);
    closeAction?.Invoke(result);
  }
}
