/*
 * Routes the Delete key on a DataGrid to a bound command, passing the selected item as the command
 * parameter.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Xaml.Behaviors;

    public class DataGridDeleteBehavior : Behavior<DataGrid>
    {
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register(nameof(DeleteCommand), typeof(ICommand), typeof(DataGridDeleteBehavior));

        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Nothing happens if another handler already took the key, nothing is selected, no
            // command is bound, or CanExecute rejects the item.
            if (e.Key != Key.Delete || e.Handled || AssociatedObject.SelectedItem == null || DeleteCommand?.CanExecute(AssociatedObject.SelectedItem) != true)
            {
                return;
            }

            // Marking the key handled before executing keeps the DataGrid from also acting on
            // Delete. PreviewKeyDown tunnels, so this runs before the grid's own key handling.
            e.Handled = true;
            DeleteCommand.Execute(AssociatedObject.SelectedItem);
        }
    }
}
