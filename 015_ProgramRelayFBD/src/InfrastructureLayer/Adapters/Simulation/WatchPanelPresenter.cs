/*
 * Presents the simulation watch panel: a list of rows in which each observed variable, array or
 * array element is shown, edited and kept in step with the running program. Rows are added by
 * outside callers or by the user picking a variable in a row. The choice is resolved by the change
 * service, and the result either replaces the row in place or is ignored. Value calls from the
 * program fan out to every matching row. For arrays, they also reach any standalone row for the
 * same element. User edits and additions are reported back through the two events, and a
 * placeholder row for an empty variable is created first so new rows are inserted above it.
 */
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.Simulation.BoundaryObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.WatchPanel;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;

internal sealed class WatchPanelPresenter : IWatchPanelPresenter
{
	private readonly ChangeObservedVariableService _changeObservedVariableService;

	private readonly SortObservedVariablesService _sortObservedVariablesService;

	private readonly IVariableReferenceService _variableReferenceService;

	private readonly ISimulationVariableRepository _simulationVariableRepository;

	/// <summary>
	/// One shared validator per value type; every row of that type gets the same instance.
	/// </summary>
	private readonly IValueValidator _booleanValueValidator;

	private readonly IValueValidator _integerValueValidator;

	private readonly IValueValidator _floatValueValidator;

	/// <summary>
	/// Formatters follow the same scheme: one shared instance per value type.
	/// </summary>
	private readonly IVariableValueFormatter _booleanValueFormatter;

	private readonly IVariableValueFormatter _uintValueFormatter;

	private readonly IVariableValueFormatter _floatValueFormatter;

	/// <summary>
	/// Always reports the panel as visible.
	/// </summary>
	public bool IsVisible => true;

	public WatchPanelViewModel ViewModel { get; }

	public System.Windows.Input.ICommand DeleteSelectedVariableCommand { get; }

	public System.Windows.Input.ICommand ShowReferencesCommand { get; }

	public System.Windows.Input.ICommand SortCommand { get; }

	public event EventHandler<ObservedVariableAddedEventArgs> VariableWasAddedFromPanel;

	public event EventHandler<ObservedVariableValueChangedEventArgs> VariableValueChangedByUser;

	public WatchPanelPresenter(WatchPanelViewModel viewModel, ChangeObservedVariableService changeObservedVariableService, SortObservedVariablesService sortObservedVariablesService, IVariableReferenceService variableReferenceService, ISimulationVariableRepository simulationVariableRepository)
	{
		_changeObservedVariableService = changeObservedVariableService;
		_sortObservedVariablesService = sortObservedVariablesService;
		_variableReferenceService = variableReferenceService;
		_simulationVariableRepository = simulationVariableRepository;
		_booleanValueValidator = new BooleanValueValidator();
		_integerValueValidator = new UintValueValidator();
		_floatValueValidator = new FloatValueValidator(new FloatStringConverter());
		_booleanValueFormatter = new BooleanValueFormatter();
		_uintValueFormatter = new UintValueFormatter();
		_floatValueFormatter = new FloatValueFormatter();
		ViewModel = viewModel;
		// Seeds the list with a placeholder row for the empty variable; the add methods insert at
		// Count - 1, just above whatever row is last.
		BaseVariableViewModel item = CreateStandardVariableViewModel(EmptyVariableInfo.Instance);
		ViewModel.Variables.Add(item);
		DeleteSelectedVariableCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(DeleteSelectedVariable);
		ShowReferencesCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ShowReferences);
		SortCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<System.Windows.Controls.DataGridSortingEventArgs>(SortColumn);
	}

	/// <summary>
	/// Returns the variables of top-level rows, skipping nested rows and the empty placeholder;
	/// Distinct collapses repeats of the same variable.
	/// </summary>
	public IEnumerable<BaseVariableInfo> GetObservedVariables()
	{
		return ViewModel.Variables.Where((BaseVariableViewModel item) => !item.IsNested)
			.Select((BaseVariableViewModel item) => item.VariableInfo)
			.Where((BaseVariableInfo item) => !item.IsEmpty)
			.Distinct();
	}

	/// <summary>
	/// Unlike GetObservedVariables, nested rows are included, so a modified array element is
	/// reported on its own.
	/// </summary>
	public IEnumerable<BaseVariableInfo> GetModifiedVariables()
	{
		return ViewModel.Variables.Where((BaseVariableViewModel item) => item.IsModified)
			.Select((BaseVariableViewModel item) => item.VariableInfo)
			.Where((BaseVariableInfo item) => !item.IsEmpty)
			.Distinct();
	}

	/// <summary>
	/// If the variable is already shown, its row is only selected. Otherwise it goes in at Count -
	/// 1: with rows [A, placeholder], Count is 2 and the new row lands at index 1, giving [A, B,
	/// placeholder].
	/// </summary>
	public void AddStandardVariable(BaseVariableInfo variable)
	{
		if (!CheckVariableForDuplicates(variable))
		{
			int rowIndex = ViewModel.Variables.Count - 1;
			InsertRegularVariableAtRow(variable, rowIndex);
		}
	}

	/// <summary>
	/// Same duplicate check and row position as AddStandardVariable; the element rows follow the
	/// array row directly.
	/// </summary>
	public void AddArrayVariable(BaseVariableInfo arrayVariable, IEnumerable<BaseVariableInfo> arrayElements)
	{
		if (!CheckVariableForDuplicates(arrayVariable))
		{
			int rowIndex = ViewModel.Variables.Count - 1;
			InsertArrayVariableAtRow(arrayVariable, arrayElements, rowIndex);
		}
	}

	/// <summary>
	/// Matches any row, nested or not, by its variable's unique id.
	/// </summary>
	public bool ContainsVariableByUniqueId(Guid variableUniqueId)
	{
		return ViewModel.Variables.Any((BaseVariableViewModel item) => item.VariableInfo.UniqueId == variableUniqueId);
	}

	/// <summary>
	/// Applies the value to every row whose variable matches, including nested ones; an array row
	/// here throws, since arrays take a list of element values.
	/// </summary>
	public void InitializeStandardVariableValue(BaseVariableInfo variable, object newValue)
	{
		foreach (BaseVariableViewModel item in ViewModel.Variables.Where((BaseVariableViewModel item) => item.VariableInfo == variable))
		{
			if (item is ArrayVariableViewModel)
			{
				throw new NotSupportedException();
			}
			item.InitializeValue(newValue);
		}
	}

	/// <summary>
	/// Silently does nothing if no row matches or the first matching row is not an array; a value
	/// count that differs from the element row count throws.
	/// </summary>
	public void InitializeArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
	{
		if (!(ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == variable) is ArrayVariableViewModel arrayVariableViewModel))
		{
			return;
		}
		if (arrayVariableViewModel.ElementViewModels.Count != elementValues.Count)
		{
			throw new InvalidOperationException();
		}
		for (int i = 0; i < elementValues.Count; i++)
		{
			BaseVariableViewModel arrayElementViewModel = arrayVariableViewModel.ElementViewModels[i];
			arrayElementViewModel.InitializeValue(elementValues[i]);
			// An element may also be shown as its own top-level row; that copy gets the same value
			// so both rows agree.
			ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == arrayElementViewModel.VariableInfo && !item.IsNested)?.InitializeValue(elementValues[i]);
		}
	}

	/// <summary>
	/// Program-side counterpart of InitializeStandardVariableValue with the same matching and the
	/// same refusal of array rows.
	/// </summary>
	public void UpdateStandardVariableValue(BaseVariableInfo variable, object newValue)
	{
		foreach (BaseVariableViewModel item in ViewModel.Variables.Where((BaseVariableViewModel item) => item.VariableInfo == variable))
		{
			if (item is ArrayVariableViewModel)
			{
				throw new NotSupportedException();
			}
			item.UpdateValueFromProgram(newValue);
		}
	}

	/// <summary>
	/// Same lookup, count check and mirroring to standalone element rows as
	/// InitializeArrayVariableValue, but through UpdateValueFromProgram.
	/// </summary>
	public void UpdateArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
	{
		if (!(ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == variable) is ArrayVariableViewModel arrayVariableViewModel))
		{
			return;
		}
		if (arrayVariableViewModel.ElementViewModels.Count != elementValues.Count)
		{
			throw new InvalidOperationException();
		}
		for (int i = 0; i < elementValues.Count; i++)
		{
			BaseVariableViewModel arrayElementViewModel = arrayVariableViewModel.ElementViewModels[i];
			arrayElementViewModel.UpdateValueFromProgram(elementValues[i]);
			ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == arrayElementViewModel.VariableInfo && !item.IsNested)?.UpdateValueFromProgram(elementValues[i]);
		}
	}

	/// <summary>
	/// Only a top-level row is looked up. The deep delete also removes standalone rows of an
	/// array's elements, and an empty variable is left in place.
	/// </summary>
	public void RemoveVariableById(Guid variableUniqueId)
	{
		BaseVariableViewModel variableViewModel = ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo.UniqueId == variableUniqueId && !item.IsNested);
		if (variableViewModel != null)
		{
			DeleteVariableIfNotEmpty(variableViewModel.VariableInfo, deepDelete: true);
		}
	}

	/// <summary>
	/// Resets every row, nested and placeholder included.
	/// </summary>
	public void ResetVariableValuesToDefault()
	{
		foreach (BaseVariableViewModel variable in ViewModel.Variables)
		{
			variable.ResetToDefault();
		}
	}

	/// <summary>
	/// Only rows already flagged as modified are touched, so rows the user has not edited keep
	/// their current value.
	/// </summary>
	public void ResetStandardVariableValueIfModified(BaseVariableInfo variable, object newValue)
	{
		foreach (BaseVariableViewModel item in ViewModel.Variables.Where((BaseVariableViewModel item) => item.IsModified && item.VariableInfo == variable))
		{
			item?.ResetModifiedValue(newValue);
		}
	}

	public void ResetArrayVariableValueIfModified(BaseVariableInfo variable, IReadOnlyList<object> elementValues)
	{
		// Reads the element rows through a property pattern; a missing or non-array first match
		// ends the call without error.
		if (!(ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == variable) is ArrayVariableViewModel { ElementViewModels: var elementViewModels } arrayVariableViewModel))
		{
			return;
		}
		if (elementViewModels.Count != elementValues.Count)
		{
			throw new InvalidOperationException();
		}
		for (int i = 0; i < elementValues.Count; i++)
		{
			BaseVariableViewModel arrayElementViewModel = elementViewModels[i];
			arrayElementViewModel.ResetModifiedValue(elementValues[i]);
			ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo == arrayElementViewModel.VariableInfo && !item.IsNested)?.ResetModifiedValue(elementValues[i]);
		}
	}

	/// <summary>
	/// Removes every row that is not an array element, deep-deleting arrays with their elements.
	/// The empty placeholder survives because DeleteVariableIfNotEmpty skips empty variables.
	/// ToList takes a snapshot first, since deleting changes the collection being enumerated.
	/// </summary>
	public void Reset()
	{
		foreach (BaseVariableViewModel item in ViewModel.Variables.Where((BaseVariableViewModel item) => !(item is ArrayElementViewModel)).ToList())
		{
			DeleteVariableIfNotEmpty(item.VariableInfo, deepDelete: true);
		}
		ViewModel.SelectedVariable = ViewModel.Variables.FirstOrDefault();
	}

	/// <summary>
	/// Handles a row asking to change its variable. The row index is captured before any deletion
	/// so the replacement takes the same position. A duplicate only selects the existing row. A
	/// cancel changes nothing, and the added event is raised only when a new row was actually
	/// inserted.
	/// </summary>
	private void OnVariableSelectionStarted(object sender, EventArgs e)
	{
		BaseVariableViewModel baseVariableViewModel = sender as BaseVariableViewModel ?? throw new InvalidOperationException();
		int rowIndex = ViewModel.Variables.IndexOf(baseVariableViewModel);
		ChangeObservedVariableCommand command = new ChangeObservedVariableCommand(baseVariableViewModel.VariableInfo);
		ChangeObservedVariableResult changeObservedVariableResult = _changeObservedVariableService.ChangeObservedVariable(command);
		switch (changeObservedVariableResult)
		{
		case ChangeObservedVariableWasCanceledResult:
			break;
		case ChangeObservedVariableToOtherVariableResult changeObservedVariableToOtherVariableResult:
			if (!CheckVariableForDuplicates(changeObservedVariableToOtherVariableResult.VariableToAdd))
			{
				// When the row being replaced is the placeholder, this delete does nothing and the
				// new row is inserted at the placeholder's index, pushing it down.
				DeleteVariableIfNotEmpty(changeObservedVariableToOtherVariableResult.VariableToDelete);
				InsertRegularVariableAtRow(changeObservedVariableToOtherVariableResult.VariableToAdd, rowIndex);
				this.VariableWasAddedFromPanel?.Invoke(this, new ObservedVariableAddedEventArgs(changeObservedVariableToOtherVariableResult.VariableToAdd));
			}
			break;
		case ChangeObservedVariableToArrayResult changeObservedVariableToArrayResult:
			if (!CheckVariableForDuplicates(changeObservedVariableToArrayResult.ArrayToAdd))
			{
				DeleteVariableIfNotEmpty(changeObservedVariableToArrayResult.VariableToDelete);
				InsertArrayVariableAtRow(changeObservedVariableToArrayResult.ArrayToAdd, changeObservedVariableToArrayResult.ArrayElementsToAdd, rowIndex);
				this.VariableWasAddedFromPanel?.Invoke(this, new ObservedVariableAddedEventArgs(changeObservedVariableToArrayResult.ArrayToAdd));
			}
			break;
		}
	}

	/// <summary>
	/// Always builds a plain variable row through CreateStandardVariableViewModel, then selects it.
	/// </summary>
	private void InsertRegularVariableAtRow(BaseVariableInfo variableInfo, int rowIndex)
	{
		BaseVariableViewModel baseVariableViewModel = CreateStandardVariableViewModel(variableInfo);
		ViewModel.Variables.Insert(rowIndex, baseVariableViewModel);
		ViewModel.SelectedVariable = baseVariableViewModel;
	}

	/// <summary>
	/// Lays the array row out at rowIndex with its elements right after it. With rowIndex 3 and two
	/// elements, the array sits at 3 and the elements at 4 and 5. Each element is also kept in the
	/// array row's ElementViewModels, which later updates and deletes walk.
	/// </summary>
	private void InsertArrayVariableAtRow(BaseVariableInfo arrayVariableInfo, IEnumerable<BaseVariableInfo> arrayElementInfos, int rowIndex)
	{
		ArrayVariableViewModel arrayVariableViewModel = CreateVariableViewModel(arrayVariableInfo) as ArrayVariableViewModel ?? throw new InvalidOperationException();
		ViewModel.Variables.Insert(rowIndex, arrayVariableViewModel);
		foreach (BaseVariableInfo arrayElementInfo in arrayElementInfos)
		{
			BaseVariableViewModel baseVariableViewModel = CreateVariableViewModel(arrayElementInfo);
			arrayVariableViewModel.ElementViewModels.Add(baseVariableViewModel);
			ViewModel.Variables.Insert(++rowIndex, baseVariableViewModel);
		}
		ViewModel.SelectedVariable = arrayVariableViewModel;
	}

	/// <summary>
	/// Finds a top-level row by Equals; nested rows are never returned, so this is how duplicates
	/// and deletions identify the row that owns a variable.
	/// </summary>
	private BaseVariableViewModel GetVariableViewModel(BaseVariableInfo variableInfo)
	{
		return ViewModel.Variables.FirstOrDefault((BaseVariableViewModel item) => item.VariableInfo.Equals(variableInfo) && !item.IsNested);
	}

	/// <summary>
	/// Builds a plain variable row whatever kind the variable is. The isAdded flag comes from
	/// whether the simulation repository already holds the variable's unique id. Each row gets the
	/// panel's handlers plus the validator and formatter for its type.
	/// </summary>
	private BaseVariableViewModel CreateStandardVariableViewModel(BaseVariableInfo variableInfo)
	{
		bool isAdded = _simulationVariableRepository.ContainsByUniqueId(variableInfo.UniqueId);
		VariableViewModel variableViewModel = new VariableViewModel(variableInfo, isAdded);
		variableViewModel.VariableSelectionStarted += OnVariableSelectionStarted;
		variableViewModel.VariableValueChangedByUser += OnVariableValueChangedByUser;
		variableViewModel.ChangeValidator(GetValueValidatorByVariable(variableInfo));
		variableViewModel.ChangeFormatter(GetValueFormatterByVariable(variableInfo));
		return variableViewModel;
	}

	/// <summary>
	/// Picks the row kind from the variable's interfaces: array, array element, or plain. It
	/// otherwise wires the row exactly like CreateStandardVariableViewModel.
	/// </summary>
	private BaseVariableViewModel CreateVariableViewModel(BaseVariableInfo variableInfo)
	{
		bool isAdded = _simulationVariableRepository.ContainsByUniqueId(variableInfo.UniqueId);
		BaseVariableViewModel baseVariableViewModel = variableInfo switch
		{
			Jalmenex.ProgrammableRelay.IArrayVariableInfo => new ArrayVariableViewModel(variableInfo, isAdded), 
			Jalmenex.ProgrammableRelay.IArrayElementVariableInfo => new ArrayElementViewModel(variableInfo, isAdded), 
			_ => new VariableViewModel(variableInfo, isAdded), 
		};
		baseVariableViewModel.VariableSelectionStarted += OnVariableSelectionStarted;
		baseVariableViewModel.VariableValueChangedByUser += OnVariableValueChangedByUser;
		baseVariableViewModel.ChangeValidator(GetValueValidatorByVariable(variableInfo));
		baseVariableViewModel.ChangeFormatter(GetValueFormatterByVariable(variableInfo));
		return baseVariableViewModel;
	}

	/// <summary>
	/// Forwards a user edit outward with the row's variable and its current value.
	/// </summary>
	private void OnVariableValueChangedByUser(object sender, EventArgs e)
	{
		BaseVariableViewModel baseVariableViewModel = sender as BaseVariableViewModel ?? throw new InvalidOperationException();
		ObservedVariableValueChangedEventArgs eventArgs = new ObservedVariableValueChangedEventArgs(baseVariableViewModel.VariableInfo, baseVariableViewModel.Value);
		this.VariableValueChangedByUser?.Invoke(this, eventArgs);
	}

	/// <summary>
	/// Nested rows cannot be deleted on their own. After deletion, the row that moved into the
	/// freed index becomes selected. Element rows outside the array are kept, since no deep delete
	/// is requested.
	/// </summary>
	private void DeleteSelectedVariable()
	{
		BaseVariableViewModel selectedVariable = ViewModel.SelectedVariable;
		if (selectedVariable != null && !selectedVariable.IsNested)
		{
			int rowIndex = ViewModel.Variables.IndexOf(selectedVariable);
			DeleteVariableIfNotEmpty(selectedVariable.VariableInfo);
			ViewModel.SelectedVariable = ViewModel.Variables[rowIndex];
		}
	}

	/// <summary>
	/// Removes a variable's top-level row and, for an array, its element rows; null or empty
	/// variables are ignored. With deepDelete, standalone top-level rows for each element go as
	/// well. Handlers are detached before removal so a dropped row can no longer call back into the
	/// panel.
	/// </summary>
	private void DeleteVariableIfNotEmpty(BaseVariableInfo variableInfo, bool deepDelete = false)
	{
		if (!(variableInfo == null) && !variableInfo.IsEmpty)
		{
			BaseVariableViewModel variableViewModel = GetVariableViewModel(variableInfo);
			void RemoveAndUnsubscribe(BaseVariableViewModel viewModel)
			{
				viewModel.VariableSelectionStarted -= OnVariableSelectionStarted;
				viewModel.VariableValueChangedByUser -= OnVariableValueChangedByUser;
				ViewModel.Variables.Remove(viewModel);
			}
			bool IsVariableAlreadyDeleted()
			{
				return variableViewModel == null;
			}
			if (!IsVariableAlreadyDeleted())
			{
				RemoveAndUnsubscribe(variableViewModel);
				if (variableViewModel is ArrayVariableViewModel arrayVariableViewModel)
				{
					foreach (BaseVariableViewModel elementViewModel in arrayVariableViewModel.ElementViewModels)
					{
						RemoveAndUnsubscribe(elementViewModel);
						if (deepDelete)
						{
							BaseVariableViewModel standaloneViewModel = GetVariableViewModel(elementViewModel.VariableInfo);
							if (standaloneViewModel != null)
							{
								RemoveAndUnsubscribe(standaloneViewModel);
							}
						}
					}
					// The array row has already been removed from the list; clearing its element
					// list leaves it holding no element rows.
					arrayVariableViewModel.ElementViewModels.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Returns true when a top-level row for the variable already exists. As a side effect that row
	/// is selected, which is how callers point the user at the existing entry instead of adding a
	/// second one.
	/// </summary>
	private bool CheckVariableForDuplicates(BaseVariableInfo variableInfo)
	{
		BaseVariableViewModel variableViewModel = GetVariableViewModel(variableInfo);
		bool IsVariableNotAdded()
		{
			return variableViewModel == null;
		}
		if (IsVariableNotAdded())
		{
			return false;
		}
		ViewModel.SelectedVariable = variableViewModel;
		return true;
	}

	/// <summary>
	/// Variable types other than the three listed get a null validator.
	/// </summary>
	private IValueValidator GetValueValidatorByVariable(BaseVariableInfo variableInfo)
	{
		switch (variableInfo.TypeVariable)
		{
		case Jalmenex.ProgrammableRelay.VariableType.Boolean:
			return _booleanValueValidator;
		case Jalmenex.ProgrammableRelay.VariableType.Uint:
			return _integerValueValidator;
		case Jalmenex.ProgrammableRelay.VariableType.Float:
			return _floatValueValidator;
		default:
			return null;
		}
	}

	/// <summary>
	/// As with validators, unlisted variable types get a null formatter.
	/// </summary>
	private IVariableValueFormatter GetValueFormatterByVariable(BaseVariableInfo variableInfo)
	{
		switch (variableInfo.TypeVariable)
		{
		case Jalmenex.ProgrammableRelay.VariableType.Boolean:
			return _booleanValueFormatter;
		case Jalmenex.ProgrammableRelay.VariableType.Uint:
			return _uintValueFormatter;
		case Jalmenex.ProgrammableRelay.VariableType.Float:
			return _floatValueFormatter;
		default:
			return null;
		}
	}

	/// <summary>
	/// Toggles the column's direction. Only an ascending column becomes descending; an unsorted or
	/// descending column becomes ascending.
	/// </summary>
	private void SortColumn(System.Windows.Controls.DataGridSortingEventArgs args)
	{
		System.Windows.Controls.DataGridColumn column = args.Column;
		ListSortDirection sortDir = ((!column.SortDirection.HasValue || column.SortDirection != ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending);
		column.SortDirection = sortDir;
		IReadOnlyList<BaseVariableViewModel> sortedCollection;
		switch (column.SortMemberPath)
		{
		case "Name":
			sortedCollection = _sortObservedVariablesService.SortByName(ViewModel.Variables, sortDir);
			break;
		case "Value":
			sortedCollection = _sortObservedVariablesService.SortByValue(ViewModel.Variables, sortDir);
			break;
		case "TypeDescription":
			sortedCollection = _sortObservedVariablesService.SortByType(ViewModel.Variables, sortDir);
			break;
		default:
			sortedCollection = ViewModel.Variables;
			break;
		}
		// Marks the sorting event handled so the grid does not apply its own sort on top of the
		// order set here.
		args.Handled = true;
		// An unknown column leaves sortedCollection equal to the list itself, so nothing is
		// rebuilt. Otherwise the same list is refilled in the sorted order.
		if (!object.Equals(sortedCollection, ViewModel.Variables))
		{
			ViewModel.Variables.Clear();
			foreach (BaseVariableViewModel item in sortedCollection)
			{
				ViewModel.Variables.Add(item);
			}
		}
	}

	private void ShowReferences()
	{
		// Opens the reference view for the selected row's variable, with the caption text taken
		// from the resources.
		_variableReferenceService.Show(ViewModel.SelectedVariable.VariableInfo, Resources.VariableRefsListText);
	}
}
