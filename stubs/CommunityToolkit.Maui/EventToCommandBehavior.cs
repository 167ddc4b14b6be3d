// Stand-in for the .NET MAUI Community Toolkit, which no package registry here serves: only the members this app calls.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>
/// Runs <see cref="Command"/> when the attached element raises the event named <see cref="EventName"/>, with
/// <see cref="CommandParameter"/> when it is set, else the event's args. The behaviour takes the element's
/// BindingContext and follows it, so a bound Command resolves against the element's view model.
/// </summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

    private static readonly MethodInfo s_onEvent =
        typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

    private EventInfo m_event;
    private Delegate m_handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;

        if (string.IsNullOrEmpty(EventName))
        {
            return;
        }

        m_event = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.", nameof(EventName));
        // Handlers of the form (object sender, SomeEventArgs e) bind to OnEvent(object, object).
        m_handler = Delegate.CreateDelegate(m_event.EventHandlerType, this, s_onEvent);
        m_event.AddEventHandler(bindable, m_handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        if (m_event is not null)
        {
            m_event.RemoveEventHandler(bindable, m_handler);
            m_event = null;
            m_handler = null;
        }

        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    private void OnElementBindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = ((BindableObject)sender).BindingContext;
    }

    private void OnEvent(object sender, object eventArgs)
    {
        object parameter = CommandParameter ?? eventArgs;
        if (Command is { } command && command.CanExecute(parameter))
        {
            command.Execute(parameter);
        }
    }
}
