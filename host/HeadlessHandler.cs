// The platform handler that a device gives the window and the pages. Here it draws nothing: it
// only hands MAUI the services (MauiContext) that the platform would, among them the host's alert
// answerer. On the application it takes the Terminate command that Application.Quit sends, where a
// device's platform would end the app.
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace CyveLia.Host;

public sealed class HeadlessHandler : IViewHandler
{
    readonly Action m_terminate;

    public HeadlessHandler(IMauiContext mauiContext, Action terminate = null) => (MauiContext, m_terminate) = (mauiContext, terminate);

    public IMauiContext MauiContext { get; private set; }
    public IElement VirtualView { get; private set; }
    IView IViewHandler.VirtualView => VirtualView as IView;
    public object PlatformView => null;
    public object ContainerView => null;
    public bool HasContainer { get; set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object args = null)
    {
        if (command == "Terminate")
        {
            m_terminate?.Invoke();
        }
    }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}
