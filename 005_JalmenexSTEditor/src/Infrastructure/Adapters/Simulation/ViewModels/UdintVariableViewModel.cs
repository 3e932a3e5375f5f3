/*
 * Backs the editor row for a single UDINT variable during simulation. UserValue updates Value,
 * sends the value to UpdateSimulationVariableService and raises State, Value and DisplayedValue;
 * setting Value alone raises nothing.
 */
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	internal sealed class UdintVariableViewModel : BaseVariableViewModel
	{
		private readonly uint _defaultValue;
		private uint _userValue;

		public UdintVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			uint defaultValue)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			_defaultValue = defaultValue;
			_userValue = defaultValue;

			Value = defaultValue;
		}

		public uint Value { get; set; }

		public uint UserValue
		{
			get { return _userValue; }
			set
			{
				// An unchanged value returns early, with no service call and no notifications.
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
		/// Editing back to the constructor default makes the row count as unchanged again.
		/// </summary>
		protected override bool IsChangedByUser => _defaultValue != UserValue;

		/// <summary>
		/// An unsigned value has no sign, so the text is plain digits, e.g. 42 shows as "42".
		/// </summary>
		public override string DisplayedValue => Value.ToString();
	}
}
