using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior
{
    /// <summary>
    /// После смены выбранной строки возвращает фокус клавиатуры на выбранную строку таблицы.
    /// </summary>
    public class DataGridMaintainFocusBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Признак того, что ближайшая смена выбора вызвана нажатием правой кнопки мыши.
        /// </summary>
        private bool _isRightClickInProgress;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += OnSelectionChanged;
            AssociatedObject.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectionChanged -= OnSelectionChanged;
            AssociatedObject.PreviewMouseRightButtonDown -= OnPreviewMouseRightButtonDown;
        }

        /// <summary>
        /// Отмечает, что смена выбора вызвана правой кнопкой мыши.
        /// </summary>
        /// <param name="sender"> Инициатор события. </param>
        /// <param name="e"> Аргументы события. </param>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isRightClickInProgress = true;
        }

        /// <summary>
        /// Возвращает фокус на выбранную строку, если смена выбора вызвана не правой кнопкой мыши.
        /// </summary>
        /// <param name="sender"> Инициатор события. </param>
        /// <param name="e"> Аргументы события. </param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A right-button press sets this flag, so the selection change it causes leaves focus
            // where it is; the flag is cleared by the first change that follows.
            if (_isRightClickInProgress)
            {
                _isRightClickInProgress = false;
                return;
            }

            // Only a change away from an earlier row moves focus. The first selection, where
            // nothing is removed, leaves focus unchanged.
            if (e.RemovedItems is { Count: > 0 })
            {
                // Deferred at Input priority so that focus is set after the selection change and
                // its layout have been processed.
                AssociatedObject.Dispatcher.BeginInvoke(RestoreSelectedRowFocus, System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        private void RestoreSelectedRowFocus()
        {
            // The grid may have unloaded or lost its selection by the time the deferred call runs.
            if (!AssociatedObject.IsLoaded || AssociatedObject.SelectedItem is null)
            {
                return;
            }

            // The grid takes keyboard focus first, then the row container. If the row is
            // virtualized and has no container, focus stays on the grid.
            AssociatedObject.Focus();
            Keyboard.Focus(AssociatedObject);

            (AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.SelectedItem)
                as DataGridRow)?.Focus();
        }
    }
}
