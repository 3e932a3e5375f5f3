/*
 * Backs the editor row for a BOOL array during simulation, keeping per-element current values,
 * user values and fixation flags. Element edits and fixation changes update the local arrays first
 * and then go to UpdateSimulationVariableService by zero-based element index. The whole-array
 * IsFixed setter fans out into per-element fix or unfix calls. The row itself shows a resource
 * text rather than the values.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	internal sealed class BooleanArrayVariableViewModel : BaseVariableViewModel
	{
		/// <summary>
		/// The three value arrays are separate copies of the defaults and share indexes with
		/// _fixation, so all four always have the same length.
		/// </summary>
		private readonly bool[] _defaultValues;
		private readonly bool[] _fixation;
		private readonly bool[] _userValues;
		private readonly bool[] _values;

		public BooleanArrayVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			string variableName,
			string variableType,
			IReadOnlyCollection<bool> defaultValues,
			int arrayStartIndex)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			VariableName = variableName;
			VariableType = variableType;
			ArrayStartIndex = arrayStartIndex;

			_defaultValues = defaultValues.ToArray();
			_userValues = defaultValues.ToArray();
			_values = defaultValues.ToArray();
			// Every element starts unfixed.
			_fixation = new bool[_defaultValues.Length];
		}

		public override bool IsFixed
		{
			get
			{
				// True only when every element is fixed; an empty array counts as fixed because
				// All on no items is true.
				return _fixation.All(item => item);
			}
			set
			{
				// Only elements whose flag differs are changed, so each one triggers exactly one
				// fix or unfix call; State is raised once afterwards.
				for (var c = 0; c < _fixation.Length; c++)
				{
					if (_fixation[c] == value)
						continue;

					UpdateArrayElementFixation(value, c);
				}

				OnPropertyChanged("State");
			}
		}

		protected override double MinWidth => 70d;

		public string VariableName { get; }
		public string VariableType { get; }
		/// <summary>
		/// Stored only; the element methods below index the arrays from zero regardless of this
		/// value.
		/// </summary>
		public int ArrayStartIndex { get; }

		public IEnumerable<bool> Values => _values;
		public IEnumerable<bool> Fixation => _fixation;

		protected override bool IsPartiallyFixed => _fixation.Any(item => item);

		/// <summary>
		/// Compares each user value with the default at the same index, e.g. defaults {false,false}
		/// and user values {false,true} gives true.
		/// </summary>
		protected override bool IsChangedByUser => _userValues.Where((item, i) => _defaultValues[i] != item).Any();

		public override string DisplayedValue => Properties.Resources.Edit;

		public void UpdateElementFixation(bool fixation, int elementIndex)
		{
			// No change means no service call and no notification.
			if (_fixation[elementIndex] == fixation)
				return;

			UpdateArrayElementFixation(fixation, elementIndex);
			OnPropertyChanged("State");
		}

		public void UpdateElementValueByIndex(bool value, int elementIndex)
		{
			// An index outside the array throws IndexOutOfRangeException here, before the service
			// is called.
			if (_userValues[elementIndex] == value && _values[elementIndex] == value)
				return;

			_userValues[elementIndex] = value;
			_values[elementIndex] = value;

			UpdateVariableService.SetNewUserValueByIndex(value, SourceFileId, VariableUniqueAttribute, elementIndex);

			OnPropertyChanged(nameof(State));
			OnPropertyChanged(nameof(DisplayedValue));
		}

		private void UpdateArrayElementFixation(bool fixation, int elementIndex)
		{
			// The local flag is set before the service call, so if that call throws, the flag is
			// already changed.
			_fixation[elementIndex] = fixation;

			if (fixation)
			{
				UpdateVariableService.FixElementValueByIndex(SourceFileId, VariableUniqueAttribute, elementIndex);
				return;
			}

			UpdateVariableService.UnfixElementValueByIndex(SourceFileId, VariableUniqueAttribute, elementIndex);
		}
	}
}
