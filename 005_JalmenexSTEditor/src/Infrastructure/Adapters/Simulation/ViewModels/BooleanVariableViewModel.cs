/*
 * Backs the editor row for a single BOOL variable during simulation. UserValue is the edit path:
 * it updates Value, sends the new value to UpdateSimulationVariableService and raises State, Value
 * and DisplayedValue. Setting Value directly raises nothing.
 */
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	public sealed class BooleanVariableViewModel : BaseVariableViewModel
	{
		private readonly bool _defaultValue;
		private bool _userValue;

		public BooleanVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			bool defaultValue)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			_defaultValue = defaultValue;
			_userValue = defaultValue;

			Value = defaultValue;
		}

		public bool Value { get; set; }

		public bool UserValue
		{
			get { return _userValue; }
			set
			{
				// Assigning the current value again skips the service call and the notifications.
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
		/// Changed means the last user value differs from the constructor default, regardless of
		/// Value.
		/// </summary>
		protected override bool IsChangedByUser => _defaultValue != UserValue;

		public override string DisplayedValue => Value ? "TRUE" : "FALSE";
	}
}
