namespace CyveLia.Service;

/// <summary>
/// Shows errors and messages to the user; the close action receives the user's answer.
/// </summary>
public interface IDialogService
{
  Task ShowErrorAsync(string title, Exception error, string buttonText, Action<bool>? closeAction);
  Task ShowMessageAsync(string title, string message, string buttonText, Action<bool>? closeAction = null);
  Task ShowMessageAsync(string title, string message, string buttonConfirmText, string buttonCancelText, Action<bool>? closeAction);
}
