using System.Windows.Input;
using Microsoft.Maui.Controls;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace CyveLia.Behaviors
{
    /// <summary>
    /// Runs Command with the paint arguments each time the canvas paints its surface. The behaviour
    /// takes the canvas's binding context, so Command can be bound to the canvas's view model.
    /// </summary>
    public class PaintSurfaceCommandBehavior : Behavior<SKCanvasView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(PaintSurfaceCommandBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(SKCanvasView bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnCanvasBindingContextChanged;
            bindable.PaintSurface += OnPaintSurface;
        }

        protected override void OnDetachingFrom(SKCanvasView bindable)
        {
            bindable.BindingContextChanged -= OnCanvasBindingContextChanged;
            bindable.PaintSurface -= OnPaintSurface;
            base.OnDetachingFrom(bindable);
        }

        void OnCanvasBindingContextChanged(object sender, EventArgs e) => BindingContext = ((BindableObject)sender).BindingContext;

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            if (Command?.CanExecute(e) == true)
            {
                Command.Execute(e);
            }
        }
    }
}
