/*
 * Builds one menu command per language option. When one is clicked, it stores the chosen culture
 * under the "language" registry value and offers to restart the application so the change takes
 * effect. The running culture name given to the constructor is compared with both the clicked
 * culture and the registry value. That comparison decides whether to write, prompt, or do nothing.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System;
	using System.Collections.Generic;
	using Microsoft.Win32;
	using Nevron.UI.WinForm.Controls;
	using Jalmenex.ExternalInterfaces;
	using ProgramRelayFBD.DomainLayer;
	using Properties;

	internal sealed class SwitchLanguageCommandsFactory
	{
		private readonly System.Windows.Forms.IWin32Window _owner;
		private readonly string _currentCultureName;
		private readonly Action _requestRestart;

		public SwitchLanguageCommandsFactory(System.Windows.Forms.IWin32Window owner, string currentCultureName, Action requestRestart)
		{
			_owner = owner ?? throw new ArgumentNullException(nameof(owner));
			_currentCultureName = currentCultureName ?? throw new ArgumentNullException(nameof(currentCultureName));
			_requestRestart = requestRestart ?? throw new ArgumentNullException(nameof(requestRestart));
		}

		public IEnumerable<NCommand> CreateCommands(IEnumerable<LanguageOption> descriptions)
		{
			// Because the method uses yield, this check runs only when the result is first
			// enumerated, not at the call itself.
			if (descriptions == null)
			{
				throw new ArgumentNullException(nameof(descriptions));
			}

			foreach (var description in descriptions)
			{
				yield return CreateCommand(description);
			}
		}

		private NCommand CreateCommand(LanguageOption description)
		{
			var props = new NCommandProperties { Text = description.Text };
			var command = new NCommand(props)
			{
				Checked = description.IsSelected
			};

			// The closure captures this option's culture name, so each command reports its own
			// culture.
			command.Click += (sender, args) => OnLanguageSelected(description.CultureName);

			return command;
		}

		private void OnLanguageSelected(string cultureName)
		{
			string selectedInRegistry = Registry.GetValue(NativeMethods.KeyUserData, "language", null) as string;
			bool currentCultureNameEqualsSelected = string.Equals(cultureName, _currentCultureName, StringComparison.InvariantCulture);
			bool currentCultureEqualsRegistry = string.Equals(cultureName, selectedInRegistry, StringComparison.InvariantCulture);
			// The clicked culture is already running and already stored, so there is nothing to
			// do.
			if (currentCultureNameEqualsSelected && currentCultureEqualsRegistry)
			{
				return;
			}

			// Here the clicked culture is the running one but the registry holds another, for
			// example running en with de pending. The registry is set back to en and no restart is
			// offered, since nothing would change.
			if (currentCultureNameEqualsSelected)
			{
				Registry.SetValue(NativeMethods.KeyUserData, "language", cultureName);
				return;
			}

			// A different culture was chosen; the registry is written only if it doesn't already
			// hold it, and the restart prompt shows either way.
			if (!currentCultureEqualsRegistry)
			{
				Registry.SetValue(NativeMethods.KeyUserData, "language", cultureName);
			}

			var dialogResult = Jalmenex.MessageBox.MessageBoxEx.Show(
				string.Format(Resources.RestartAppOnSettingsChangesTemplate, Brand.Current.AppTitle),
				string.Format(Resources.RestartTitleTemplate, Brand.Current.AppTitle),
				System.Windows.Forms.MessageBoxButtons.YesNo,
				Jalmenex.ExternalInterfaces.JalmenexSystemImages.Information,
				_owner,
				null,
				null);

			// Answering No leaves the new value stored, to be read on a later launch.
			if (dialogResult == System.Windows.Forms.DialogResult.Yes)
			{
				_requestRestart();
			}
		}
	}
}
