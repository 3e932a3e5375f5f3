/*
 * Lets a view model close its window by setting CloseRequest. A true or false value becomes the
 * window's DialogResult where that is allowed, the property is reset to null, and the window is
 * closed.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    /// <summary>
    /// Закрывает окно диалога с результатом, заданным через свойство <see cref="CloseRequest"/>.
    /// </summary>
    public sealed class DialogCloseBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty CloseRequestProperty =
            DependencyProperty.Register(nameof(CloseRequest), typeof(bool?),
                typeof(DialogCloseBehavior), new PropertyMetadata(default(bool?), OnCloseRequestChanged));

        public bool? CloseRequest
        {
            get => (bool?)GetValue(CloseRequestProperty);
            set => SetValue(CloseRequestProperty, value);
        }

        private static void OnCloseRequestChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DialogCloseBehavior behavior)
            {
                return;
            }

            // Null values are ignored, including the reset to null below, so the reset does not
            // close the window a second time.
            if (e.NewValue is not bool value)
            {
                return;
            }

            try
            {
                behavior.AssociatedObject.DialogResult = value;
            }
            catch (InvalidOperationException)
            {
                // The window was not shown modally; it is closed by the Close call below.
            }

            // Resetting to null means a later request with the same value still raises a change.
            // SetCurrentValue keeps any binding on the property in place.
            behavior.SetCurrentValue(CloseRequestProperty, null);

            behavior.AssociatedObject.Close();
        }
    }
}
