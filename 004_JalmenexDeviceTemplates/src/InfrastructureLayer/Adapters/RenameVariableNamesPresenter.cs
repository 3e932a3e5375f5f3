/*
 * Bindable state for renaming variables, holding a prefix and postfix and exposing a live preview
 * built from them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;

public sealed class RenameVariableNamesPresenter : INotifyPropertyChanged {
	private const string ExampleVariableName = "Variable";

	private string _prefix = string.Empty;

	public string Prefix {
		get => _prefix;
		set {
			_prefix = value;
			OnPropertyChanged();
			// Example is computed and has no setter, so a bound view refreshes it only through
			// this extra notification.
			OnPropertyChanged(nameof(Example));
		}
	}

	private string _postfix = string.Empty;

	public string Postfix {
		get => _postfix;
		set {
			_postfix = value;
			OnPropertyChanged();
			OnPropertyChanged(nameof(Example));
		}
	}

	/// <summary>
	/// For example, Prefix "In_" and Postfix "_1" give "In_Variable_1".
	/// </summary>
	public string Example => Prefix + ExampleVariableName + Postfix;

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// With no argument, CallerMemberName passes the calling property's name.
	/// </summary>
	private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
