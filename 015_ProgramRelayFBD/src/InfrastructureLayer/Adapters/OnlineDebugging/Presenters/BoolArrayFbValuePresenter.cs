/*
 * Connects a Bool array view model to online-debugging services for a function-block array value.
 * Three things make it recalculate which elements can be read or written: a change in the visible
 * element indexes, a change in fixation, and an edit made by input. Each recalculation checks
 * whether the write commands fit, enables input and fixation only on visible rows that are
 * writable or already being written, and registers read commands. Their results come back into the
 * rows through a BoolArrayElementsValuesUpdater. After the dialog is applied, fixed and edited
 * rows become write commands. GetValues packs every row into element-type bytes.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

internal sealed class BoolArrayFbValuePresenter : IFbArrayValuePresenter
{
    /// <summary>
    /// Availability is recalculated only when between 1 and 8 element indexes are visible. Any
    /// other count leaves flags and commands unchanged.
    /// </summary>
    private const byte DisplayedRangeSize = 8;

    private readonly IChangeFbValueService _changeFbValueService;

    private readonly ISelectAvailableToDebugElementsService _selectAvailableToDebugElementsService;

    private readonly IArrayWritingAvailabilityService _arrayWritingAvailabilityService;

    private readonly IDisplayedArrayElementsDebuggingService _displayedArrayElementsDebuggingService;

    private readonly IOnlineDebugArrayPinShape _arrayPinShape;

    private readonly BoolArrayFbValueViewModel _viewModel;

    private readonly VariableType _elementType;

    /// <summary>
    /// Bool is promoted to Bool32 when the layout uses 4 bytes per element. Write commands use this
    /// type, while GetValues and GetDebugValue use _elementType.
    /// </summary>
    private readonly VariableType _debugElementType;

    /// <summary>
    /// The StartIndex of the first range is the array start that every row offset is added to.
    /// GetValues sums the inclusive lengths of all ranges. This field is not null-checked.
    /// </summary>
    private readonly IReadOnlyList<ArrayRange> _ranges;

    /// <summary>
    /// A value of zero or less triggers the overflow notification in the constructor. The value is
    /// also passed to the availability calculation.
    /// </summary>
    private readonly int _commandsBufferAvailableSize;

    private readonly ArrayStackLayout _layout;

    private readonly IShowingMessage _showingMessage;

    /// <summary>
    /// Each read builds a new byte array from the current rows.
    /// </summary>
    public byte[] Values => GetValues();

    public bool? IsFixedValue
    {
        get => _viewModel.AreAllValuesFixed;
        set => _viewModel.AreAllValuesFixed = value;
    }

    public IEnumerable<bool> FixationByValues
    {
        get => _viewModel.FixationByRows;
        set => _viewModel.FixationByRows = value;
    }

    public BoolArrayFbValuePresenter(
        BoolArrayFbValueViewModel viewModel,
        IChangeFbValueService changeFbValueService,
        ISelectAvailableToDebugElementsService selectAvailableToDebugElementsService,
        IArrayWritingAvailabilityService arrayWritingAvailabilityService,
        IDisplayedArrayElementsDebuggingService displayedArrayElementsDebuggingService,
        IOnlineDebugArrayPinShape arrayPinShape,
        VariableType elementType,
        IReadOnlyList<ArrayRange> ranges,
        int commandsBufferAvailableSize,
        ArrayStackLayout layout,
        IShowingMessage showingMessage)
    {
        _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        _changeFbValueService = changeFbValueService ?? throw new ArgumentNullException(nameof(changeFbValueService));
        _selectAvailableToDebugElementsService = selectAvailableToDebugElementsService ?? throw new ArgumentNullException(nameof(selectAvailableToDebugElementsService));
        _arrayWritingAvailabilityService = arrayWritingAvailabilityService ?? throw new ArgumentNullException(nameof(arrayWritingAvailabilityService));
        _displayedArrayElementsDebuggingService = displayedArrayElementsDebuggingService ?? throw new ArgumentNullException(nameof(displayedArrayElementsDebuggingService));
        _arrayPinShape = arrayPinShape ?? throw new ArgumentNullException(nameof(arrayPinShape));
        _elementType = elementType;
        _debugElementType = ResolveDebugElementType(elementType, layout);
        _ranges = ranges;
        _commandsBufferAvailableSize = commandsBufferAvailableSize;
        _layout = layout ?? throw new ArgumentNullException(nameof(layout));
        _showingMessage = showingMessage ?? throw new ArgumentNullException(nameof(showingMessage));

        // Only rows present at construction get OnRowPropertyChanged attached.
        _viewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(_viewModel.VisibleElementIndexes))
            {
                CalculateAndApplyAvailability();
            }
        };

        _viewModel.FixationChanged += (_, _) => CalculateAndApplyAvailability();

        foreach (var row in _viewModel.Rows)
        {
            row.PropertyChanged += OnRowPropertyChanged;
        }

        // The buffer-overflow notice is shown once, when the presenter is created.
        NotifyIfNoCommandsFit();
    }

    public bool ChangeValue(IWin32Window parent)
    {
        var dialogResult = _changeFbValueService.ShowView(_viewModel, parent);
        // ShowView returns a nullable bool, so both null and false count as not changed.
        return dialogResult == true;
    }

    /// <summary>
    /// Toggling IsUpdatedByInput always recalculates. A Value change recalculates only if its row
    /// is marked as updated by input. Changes to other properties are ignored.
    /// </summary>
    private void OnRowPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BoolArrayRowViewModel.IsUpdatedByInput))
        {
            CalculateAndApplyAvailability();
            return;
        }

        if (e.PropertyName != nameof(BoolArrayRowViewModel.Value))
        {
            return;
        }

        // The sender must be a BoolArrayRowViewModel, otherwise InvalidOperationException is
        // thrown.
        var row = sender as BoolArrayRowViewModel ?? throw new InvalidOperationException();
        if (!row.IsUpdatedByInput)
        {
            return;
        }

        CalculateAndApplyAvailability();
    }

    private void CalculateAndApplyAvailability()
    {
        // A negative instruction number ends the method before anything is changed.
        var instructionNumber = _arrayPinShape.NextInstructionNumber;
        if (instructionNumber < 0)
        {
            return;
        }

        // First() throws if _ranges is empty. Row position plus this start gives the element
        // index: with start 10, row 3 is element 13.
        var startIndex = _ranges.First().StartIndex;

        var visibleIndices = _viewModel.VisibleElementIndexes;
        if (visibleIndices == null || visibleIndices.Count == 0 || visibleIndices.Count > DisplayedRangeSize)
        {
            return;
        }

        // The lazy iterator is materialized once because the array is used three times: by the fit
        // check, by the HashSet and by the availability call.
        var writingElementIndices = GetWritingElementIndices(startIndex).ToArray();

        _viewModel.IsBufferSizeEnough =
            _arrayWritingAvailabilityService.CanFitWritingCommands(_arrayPinShape, writingElementIndices, _layout);

        // Elements already being written stay enabled even when they are not in
        // availability.Writable.
        var writingSet = new HashSet<uint>(writingElementIndices);
        var availability = _selectAvailableToDebugElementsService.CalculateAvailability(
            visibleIndices,
            writingElementIndices,
            _commandsBufferAvailableSize,
            _layout,
            _arrayPinShape);

        ApplyEnabledFlags(availability.Writable, writingSet, visibleIndices);

        // A new updater is built on every recalculation, and read results are written into
        // _viewModel through it.
        var updater = new BoolArrayElementsValuesUpdater(_viewModel, _layout);
        var request = new DisplayedArrayElementsReadRequest(
            availability.Readable.Select(item => (int)item),
            _layout,
            instructionNumber,
            _arrayPinShape,
            updater);

        _displayedArrayElementsDebuggingService.UpdateReadDebuggingCommands(request);
        return;

        // Yields the element index of each row that is fixed or edited by input, in row order.
        IEnumerable<uint> GetWritingElementIndices(int arrayStartIndex)
        {
            for (var index = 0; index < _viewModel.Rows.Count; index++)
            {
                var row = _viewModel.Rows[index];
                if (!row.IsFixed && !row.IsUpdatedByInput)
                {
                    continue;
                }

                yield return (uint)(index + arrayStartIndex);
            }
        }

        // Only visible rows are changed, so hidden rows keep their earlier flags. Input and
        // fixation are always enabled or disabled together.
        void ApplyEnabledFlags(
            IReadOnlyList<uint> writable,
            HashSet<uint> writing,
            IReadOnlyList<uint> visible)
        {
            var availableForWriting = writable.ToHashSet();
            var visibleSet = visible.ToHashSet();
            foreach (var row in _viewModel.Rows)
            {
                var elementIndex = (uint)row.ElementIndex;
                if (!visibleSet.Contains(elementIndex))
                {
                    continue;
                }

                var enabled = availableForWriting.Contains(elementIndex) || writing.Contains(elementIndex);
                row.IsInputEnabled = enabled;
                row.IsFixationEnabled = enabled;
            }
        }
    }

    /// <summary>
    /// Shows the notice when the available command buffer size is zero or negative.
    /// </summary>
    private void NotifyIfNoCommandsFit()
    {
        if (_commandsBufferAvailableSize > 0)
        {
            return;
        }

        _showingMessage.ShowNotification(
            Brand.Current.AppTitle,
            Resources.CommandBlockBufferOverflow,
            JalmenexSystemImages.Exclamation);
    }

    public ArrayDebugValue GetDebugValue()
    {
        // The offset is 0, and one fixation flag per row comes from the view model.
        return new ArrayDebugValue(_ranges, _elementType, GetValues(), 0, FixationByValues.ToArray());
    }

    public void UpdateWriteDebuggingCommandsAfterApply()
    {
        // Nothing is sent when Apply is disabled or there is no valid instruction number.
        if (!_viewModel.IsApplyEnabled)
        {
            return;
        }

        var instructionNumber = _arrayPinShape.NextInstructionNumber;
        if (instructionNumber < 0)
        {
            return;
        }

        List<int> fixedElementIndices = new();
        List<int> writingElementIndices = new();
        List<byte[]> fixingValues = new();
        List<byte[]> writingValues = new();
        // A row that is both fixed and edited goes only into the fixed lists. Indices and values
        // are kept in parallel lists, so position i of each list refers to the same row.
        foreach (var row in _viewModel.Rows)
        {
            // Values are converted with _debugElementType, so with a 4-byte layout a Bool row is
            // sent as Bool32 bytes.
            var rowValueBytes = ConvertRowValue(row.Value, _debugElementType);
            if (row.IsFixed)
            {
                fixedElementIndices.Add(row.ElementIndex);
                fixingValues.Add(rowValueBytes);
            }
            else if (row.IsUpdatedByInput)
            {
                writingElementIndices.Add(row.ElementIndex);
                writingValues.Add(rowValueBytes);
            }
        }

        var request = new DisplayedArrayElementsWriteRequest(
            fixedElementIndices,
            writingElementIndices,
            fixingValues,
            writingValues,
            _layout,
            instructionNumber,
            _arrayPinShape);
        _displayedArrayElementsDebuggingService.UpdateWriteDebuggingCommands(request);
    }

    private byte[] GetValues()
    {
        // Range lengths are inclusive: a range 0..7 counts 8 elements, which gives 8 bytes for
        // Bool.
        var elementsCount = _ranges.Sum(arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1);
        var bytesPerElement = GetBytesPerElement(_elementType);
        var result = new byte[elementsCount * bytesPerElement];
        var offset = 0;

        foreach (var row in _viewModel.Rows)
        {
            // Each row fills the next bytesPerElement bytes. The rows must not outnumber the
            // elements counted from the ranges, or BlockCopy throws.
            Buffer.BlockCopy(ConvertRowValue(row.Value, _elementType), 0, result, offset, bytesPerElement);
            offset += bytesPerElement;
        }

        return result;
    }

    private static byte[] ConvertRowValue(bool rowValue, VariableType elementType)
    {
        // true becomes "1" and false becomes "0" before the shared converter produces bytes for
        // elementType.
        return VariableValueConverter.Instance.ConvertFrom(
            rowValue ? "1" : "0",
            elementType);
    }

    private static VariableType ResolveDebugElementType(VariableType elementType, ArrayStackLayout layout)
    {
        if (layout == null) throw new ArgumentNullException(nameof(layout));
        // Bool with 4 bytes per element becomes Bool32. Every other pairing, for example Bool with
        // 1 byte, is returned unchanged.
        if (elementType == VariableType.Bool && layout.BytesPerElement == sizeof(uint))
        {
            return VariableType.Bool32;
        }

        return elementType;
    }

    /// <summary>
    /// Element types outside this list throw NotSupportedException, which makes GetValues fail for
    /// them.
    /// </summary>
    private static int GetBytesPerElement(VariableType elementType) => elementType switch
    {
        VariableType.Bool or VariableType.Uint8 => 1,
        VariableType.Uint16 => 2,
        VariableType.Uint32 or VariableType.Float or VariableType.Bool32 => 4,
        _ => throw new NotSupportedException(nameof(elementType))
    };
}
