/*
 * Backs the editor row for a single REAL variable during simulation. UserValue updates Value,
 * sends the value to UpdateSimulationVariableService and raises State, Value and DisplayedValue;
 * Value alone raises nothing.
 */
using System.Globalization;
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	public sealed class RealVariableViewModel : BaseVariableViewModel
	{
		private readonly float _defaultValue;
		private float _userValue;

		public RealVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			float defaultValue)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			_defaultValue = defaultValue;
			_userValue = defaultValue;

			Value = defaultValue;
		}

		public float Value { get; set; }

		public float UserValue
		{
			get { return _userValue; }
			set
			{
				// No equality check here, so assigning the same value again still calls the
				// service and raises all three notifications.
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
		/// A NaN default never equals UserValue, so the row would then always count as changed.
		/// </summary>
		protected override bool IsChangedByUser => _defaultValue != UserValue;

		/// <summary>
		/// Invariant culture keeps a point as the decimal separator in every locale, e.g. 1.5 shows
		/// as "1.5".
		/// </summary>
		public override string DisplayedValue => Value.ToString(CultureInfo.InvariantCulture);
	}
}
