/*
 * Holds no state of its own. The commands and their parameters are attached properties stored on
 * the element that carries the effect, each with a static Get and Set pair, which is the naming
 * XAML needs to set attached properties. The platform part reads them from that element.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CyveLia.UIControls;

/// <summary>
/// Runs Command on a long press and TapCommand on a tap of the element it is attached to; the
/// platform part is UI/AndroidLongPressedEffect.cs.
/// </summary>
public class LongPressedEffect : RoutingEffect
{
    /// <summary>
    /// Command for a long press; its parameter is read from CommandParameter on the same element.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

    /// <summary>
    /// The tap counterpart of Command, with its own parameter, so a tap and a long press can pass
    /// different values.
    /// </summary>
    public static readonly BindableProperty TapCommandProperty =
        BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(LongPressedEffect), null);

    public static readonly BindableProperty TapCommandParameterProperty =
        BindableProperty.CreateAttached("TapCommandParameter", typeof(object), typeof(LongPressedEffect), null);

    /// <summary>
    /// The cast returns null when no command is set, because all four properties default to null.
    /// </summary>
    public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

    public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

    public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);

    public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);

    public static ICommand GetTapCommand(BindableObject view) => (ICommand)view.GetValue(TapCommandProperty);

    public static void SetTapCommand(BindableObject view, ICommand value) => view.SetValue(TapCommandProperty, value);

    public static object GetTapCommandParameter(BindableObject view) => view.GetValue(TapCommandParameterProperty);

    public static void SetTapCommandParameter(BindableObject view, object value) => view.SetValue(TapCommandParameterProperty, value);
}
