using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	/// <summary>
	/// A simulated variable in the editor. What the user enters goes to the update service; a
	/// fixed variable keeps the user's value whatever the simulation computes.
	/// </summary>
	public abstract class BaseVariableViewModel : ObservableObject
	{
		private bool _isFixed;

		protected BaseVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService)
		{
			SourceFileId = sourceFileId;
			VariableUniqueAttribute = variableUniqueAttribute;
			UpdateVariableService = updateVariableService;
		}

		public string SourceFileId { get; }
		public string VariableUniqueAttribute { get; }
		protected UpdateSimulationVariableService UpdateVariableService { get; }

		public virtual bool IsFixed
		{
			get { return _isFixed; }
			set
			{
				if (_isFixed == value)
					return;

				_isFixed = value;
				if (value)
					UpdateVariableService.FixValue(SourceFileId, VariableUniqueAttribute);
				else
					UpdateVariableService.UnfixValue(SourceFileId, VariableUniqueAttribute);

				OnPropertyChanged(nameof(State));
			}
		}

		public VariableState State =>
			IsFixed ? VariableState.Fixed
			: IsPartiallyFixed ? VariableState.PartiallyFixed
			: IsChangedByUser ? VariableState.ChangedByUser
			: VariableState.Default;

		public abstract string DisplayedValue { get; }

		/// <summary>
		/// The narrowest the value's column may be.
		/// </summary>
		protected virtual double MinWidth => 50d;

		protected abstract bool IsPartiallyFixed { get; }
		protected abstract bool IsChangedByUser { get; }

		/// <summary>
		/// Shows a value computed by the simulation, given as raw little-endian bytes. A fixed
		/// variable keeps showing the user's value. An array shows no value in the grid, so it
		/// has none to update.
		/// </summary>
		public void UpdateDisplayedValue(byte[] value)
		{
			if (IsFixed)
				return;

			var word = new byte[4];
			Array.Copy(value, word, Math.Min(value.Length, word.Length));
			ShowValue(BitConverter.ToUInt32(word, 0));
		}

		/// <summary>
		/// Shows again the value a simulation starts from: the user's, which is the declared
		/// default until the user changes it.
		/// </summary>
		public void ResetToDefault() => ShowValue(null);

		/// <summary>
		/// Shows the word, or the user's value when there is none.
		/// </summary>
		private void ShowValue(uint? word)
		{
			switch (this)
			{
				case BooleanVariableViewModel boolean:
					boolean.Value = word.HasValue ? word != 0 : boolean.UserValue;
					break;
				case UdintVariableViewModel udint:
					udint.Value = word ?? udint.UserValue;
					break;
				case RealVariableViewModel real:
					real.Value = word.HasValue ? BitConverter.ToSingle(BitConverter.GetBytes(word.Value), 0) : real.UserValue;
					break;
				case TimeVariableViewModel time:
					time.Value = word ?? time.UserValue;
					break;
				case DateTimeVariableViewModel dateTime:
					dateTime.Value = word ?? dateTime.UserValue;
					break;
			}

			OnPropertyChanged("Value");
			OnPropertyChanged(nameof(DisplayedValue));
		}
	}
}
