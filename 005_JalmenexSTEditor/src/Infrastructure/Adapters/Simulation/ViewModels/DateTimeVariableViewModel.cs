/*
 * Backs the editor row for a DATE_AND_TIME-style variable held as a uint, with text produced by
 * DateTimeValueConverter. Edits go through UserValue, which updates Value, sends the value to
 * UpdateSimulationVariableService and raises State, Value and DisplayedValue; an unchanged value
 * is ignored.
 */
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Infrastructure.Adapters.Converters;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	internal sealed class DateTimeVariableViewModel : BaseVariableViewModel
	{
		private readonly DateTimeValueConverter _converter;
		private readonly uint _defaultValue;
		private uint _userValue;

		public DateTimeVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			DateTimeValueConverter converter,
			uint defaultValue)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			_defaultValue = defaultValue;
			_converter = converter;

			_userValue = defaultValue;

			Value = defaultValue;
		}

		/// <summary>
		/// Setting this directly changes what DisplayedValue returns but raises no change
		/// notification.
		/// </summary>
		public uint Value { get; set; }

		public uint UserValue
		{
			get { return _userValue; }
			set
			{
				if (_userValue == value)
					return;

				_userValue = value;

				Value = value;
				UpdateVariableService.SetNewUserValue(value, SourceFileId, VariableUniqueAttribute);

				OnPropertyChanged("State");
				OnPropertyChanged("Value");
				OnPropertyChanged("DisplayedValue");
			}
		}

		protected override bool IsPartiallyFixed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Compares against the default passed to the constructor, so editing back to that value
		/// clears the changed state.
		/// </summary>
		protected override bool IsChangedByUser => _defaultValue != UserValue;

		/// <summary>
		/// The converter turns the raw uint into text on every read; nothing is cached.
		/// </summary>
		public override string DisplayedValue => _converter.ConvertFromUintToString(Value);

		/// <summary>
		/// Wider than the 70 used by the array rows, leaving room for the converted date-time text.
		/// </summary>
		protected override double MinWidth => 160d;
	}
}
