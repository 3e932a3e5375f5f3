/*
 * Code-behind for the rename dialog, whose OK handler sets DialogResult to true before closing.
 */
using System.Windows;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Details.Views;

/// <summary>
///   Interaction logic for RenameVariableNamesWindow.xaml
/// </summary>
public partial class RenameVariableNamesWindow : Window {
	public RenameVariableNamesWindow() {
		InitializeComponent();
	}

	private void OnOkClick(object sender,
	                       RoutedEventArgs e) {
		// The caller of ShowDialog reads this true to tell OK from cancel.
		DialogResult = true;
		Close();
	}
}
