/*
 * Backs the editor row for a TIME variable held as a uint, turned into text by TimeValueConverter.
 * Edits go through UserValue, which updates Value, sends the value to
 * UpdateSimulationVariableService and raises State, Value and DisplayedValue; repeating the
 * current value does nothing.
 */
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Infrastructure.Adapters.Converters;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	internal sealed class TimeVariableViewModel : BaseVariableViewModel
	{
		private readonly TimeValueConverter _converter;
		private readonly uint _defaultValue;
		private uint _userValue;

		public TimeVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			TimeValueConverter converter,
			uint defaultValue)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			_defaultValue = defaultValue;
			_converter = converter;

			_userValue = defaultValue;

			Value = defaultValue;
		}

		/// <summary>
		/// A direct set changes the shown text but raises no notification; edits should use
		/// UserValue.
		/// </summary>
		public uint Value { get; set; }

		public uint UserValue
		{
			get { return _userValue; }
			set
			{
				// Equal values return early so the service is not called twice for the same value.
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
		/// The changed state compares the user value with the constructor default, not with Value.
		/// </summary>
		protected override bool IsChangedByUser => _defaultValue != UserValue;

		/// <summary>
		/// Conversion runs on every read of DisplayedValue, using the current Value.
		/// </summary>
		public override string DisplayedValue => _converter.ConvertFromUintToString(Value);
	}
}
