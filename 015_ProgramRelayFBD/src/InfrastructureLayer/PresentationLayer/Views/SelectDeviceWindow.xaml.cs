/*
 * WPF dialog for choosing one device description from a data grid, with a presenter as its data
 * context. The constructor that takes a presenter sets it as the DataContext. When the grid
 * initializes, each column header is replaced with wrapped text from the bound property's
 * DisplayName attribute. OK closes the dialog with a true DialogResult only when a description is
 * selected, and only on Enter when the event comes from a key. Clear empties the presenter's
 * filter text, and on load a preselected row is scrolled into view.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Binding = System.Windows.Data.Binding;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    /// <summary>
    /// Interaction logic for SelectDeviceWindow.xaml
    /// </summary>
    public partial class SelectDeviceWindow : Window
    {
        private readonly SelectDevicePresenter? _presenter;
        /// <summary>
        /// Null when the window was built with the parameterless constructor, so OK then never
        /// closes the dialog.
        /// </summary>
        internal DeviceDescriptionViewModel? SelectedDeviceDescription
            => _presenter?.SelectedDeviceDescription;
        public SelectDeviceWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML content exists before the
        /// DataContext is assigned.
        /// </summary>
        internal SelectDeviceWindow(SelectDevicePresenter presenter) : this()
        {
            _presenter = presenter;
            DataContext = _presenter;
        }
        private void TargetsDataGrid_Initialized(object sender, EventArgs e)
        {
            foreach (DataGridTextColumn column1 in ((DataGrid)sender).Columns)
            {
                // Every grid column must be a DataGridTextColumn bound through a Binding, or these
                // casts throw; the binding path is looked up as a property name on
                // DeviceDescriptionViewModel.
                var prop = typeof(DeviceDescriptionViewModel).GetProperty(((Binding)column1.Binding).Path.Path);
                var display = prop?.GetCustomAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName;
                TextBlock? tb;
                // Columns whose path matches no property, or whose property has no DisplayName,
                // keep the header set in XAML.
                if(display != null)
                {
                    tb = new TextBlock()
                    {
                        Text = display,
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(5)
                    };
                    column1.Header = tb;
                }
            }
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedDeviceDescription == null)
            {
                return;
            }
            // The same handler can receive key events; for example Space returns without closing,
            // while Enter or a plain click goes on to close.
            var keyEvent = e as KeyEventArgs;
            if (keyEvent != null)
            {
                if (keyEvent.Key != Key.Enter)
                {
                    return;
                }
            }
            e.Handled = true;
            DialogResult = true;
            Close();
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            if (_presenter != null)
            {
                _presenter.FilterText = string.Empty;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (targetsDataGrid.SelectedItem != null)
            {
                // Layout is updated first so the grid has laid out its rows before it scrolls to
                // the selected one.
                targetsDataGrid.UpdateLayout();
                targetsDataGrid.ScrollIntoView(targetsDataGrid.SelectedItem);
            }
        }
    }
}
