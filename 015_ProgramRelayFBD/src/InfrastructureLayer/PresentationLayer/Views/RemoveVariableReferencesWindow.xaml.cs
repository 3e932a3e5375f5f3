/*
 * Code-behind of a WPF dialog whose remove button hands the action to its presenter, then closes
 * the dialog with a true DialogResult.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    [SuppressMessage("Style", "IDE0044:Добавьте модификатор \"только для чтения\"", Justification = "xaml")]
    public partial class RemoveVariableReferencesWindow : Window
    {
        private readonly RemoveVariableReferencesPresenter _presenter;

        public RemoveVariableReferencesWindow(RemoveVariableReferencesPresenter presenter)
        {
            // A null presenter throws before the XAML is loaded.
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            InitializeComponent();
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            // If the presenter throws, DialogResult is never set and the dialog stays open.
            // Assigning DialogResult requires the window to have been opened with ShowDialog.
            _presenter.HandleRemoveClick();
            e.Handled = true;
            DialogResult = true;
            Close();
        }
    }
}
