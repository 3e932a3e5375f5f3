/*
 * Keeps the selected row of a DataGrid visible by scrolling to it each time the selection changes
 * to a non-null item.
 */
namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Microsoft.Xaml.Behaviors;

    public class DataGridAutoScrollBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AssociatedObject.SelectedItem == null)
            {
                return;
            }

            // Scrolling is deferred to ContextIdle priority so it runs after the grid has
            // processed the selection change and laid out. The selected item is read again inside
            // because the selection may be cleared before the callback runs.
            AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AssociatedObject.SelectedItem == null)
                {
                    return;
                }

                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);

                // ContainerFromItem returns null when no row has been generated for the item, and
                // then only ScrollIntoView applies.
                if (AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.SelectedItem) is DataGridRow row)
                {
                    row.BringIntoView();
                }
            }), DispatcherPriority.ContextIdle);
        }
    }
}
