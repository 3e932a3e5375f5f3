/*
 * Backs the editor row for a REAL array during simulation, keeping per-element current values,
 * user values and fixation flags. Element edits and fixation changes update the local arrays first
 * and then reach UpdateSimulationVariableService by zero-based element index. The IsFixed setter
 * turns one whole-array choice into per-element fix or unfix calls, and the row shows a resource
 * text instead of the values.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STEditor.ApplicationLayer.Simulation;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Simulation.ViewModels
{
	internal sealed class RealArrayVariableViewModel : BaseVariableViewModel
	{
		private readonly float[] _defaultValues;
		private readonly bool[] _fixation;
		private readonly float[] _userValues;
		/// <summary>
		/// Separate copies of the defaults; all three share indexes with _fixation and have the
		/// same length.
		/// </summary>
		private readonly float[] _values;

		public RealArrayVariableViewModel(
			string sourceFileId,
			string variableUniqueAttribute,
			UpdateSimulationVariableService updateVariableService,
			string variableName,
			string variableType,
			IReadOnlyCollection<float> defaultValues,
			int arrayStartIndex)
			: base(sourceFileId, variableUniqueAttribute, updateVariableService)
		{
			VariableName = variableName;
			VariableType = variableType;
			ArrayStartIndex = arrayStartIndex;

			_defaultValues = defaultValues.ToArray();
			_userValues = defaultValues.ToArray();
			_values = defaultValues.ToArray();
			_fixation = new bool[_defaultValues.Length];
		}

		public override bool IsFixed
		{
			get
			{
				// True only when every element is fixed; an empty array counts as fixed.
				return _fixation.All(item => item);
			}
			set
			{
				// Each element whose flag already equals value is skipped, so only real changes
				// reach the service; State is raised once at the end.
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
		/// Kept for the view; elementIndex in the methods below is a zero-based array position.
		/// </summary>
		public int ArrayStartIndex { get; }

		public IEnumerable<float> Values => _values;
		public IEnumerable<bool> Fixation => _fixation;

		/// <summary>
		/// True as soon as any single element is fixed, even if IsFixed is false.
		/// </summary>
		protected override bool IsPartiallyFixed => _fixation.Any(item => item);
		/// <summary>
		/// Float comparison: a NaN default never equals itself, so such an element always counts as
		/// changed.
		/// </summary>
		protected override bool IsChangedByUser => _userValues.Where((item, i) => _defaultValues[i] != item).Any();

		public override string DisplayedValue => Properties.Resources.Edit;

		public void UpdateElementFixation(bool fixation, int elementIndex)
		{
			if (_fixation[elementIndex] == fixation)
				return;

			UpdateArrayElementFixation(fixation, elementIndex);
			OnPropertyChanged("State");
		}

		public void UpdateElementValueByIndex(float value, int elementIndex)
		{
			// The check needs both copies to match; with NaN neither comparison is ever true, so
			// the update always proceeds.
			if (_userValues[elementIndex] == value && _values[elementIndex] == value)
				return;

			_userValues[elementIndex] = value;
			_values[elementIndex] = value;

			UpdateVariableService.SetNewUserValueByIndex(value, SourceFileId, VariableUniqueAttribute, elementIndex);

			OnPropertyChanged(nameof(State));
			OnPropertyChanged(nameof(DisplayedValue));
		}

		/// <summary>
		/// The local flag changes before the service call, so a throwing service leaves the flag
		/// set anyway.
		/// </summary>
		private void UpdateArrayElementFixation(bool fixation, int elementIndex)
		{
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
