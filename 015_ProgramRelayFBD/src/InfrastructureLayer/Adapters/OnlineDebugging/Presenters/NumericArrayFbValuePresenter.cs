using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using System.ComponentModel;
using System.Linq;
using Properties = ProgramRelayFBD.Properties;
using VariableValueConverter = Jalmenex.ProgrammableRelay.VariableValueConverter;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

/// <summary>
/// Представитель значения FB-элемента типа "массив вещественных чисел"( REAL)  или "целочисленный"(SINT, INT, DINT, USINT, UINT, UDINT, BOOL).
/// </summary>
internal sealed class NumericArrayFbValuePresenter : IFbArrayValuePresenter
{
    /// <summary>
    /// Количество одновременно видимых в view model элементов массива.
    /// </summary>
    const byte DisplayedRangeSize = 8;

    /// <summary>
    /// View model, используемая данным представителем и её view.
    /// </summary>
    private readonly NumericArrayFbValueViewModel _viewModel;

    /// <summary>
    /// Сервис для отображения формы изменения значения.
    /// </summary>
    private readonly IChangeFbValueService _changeFbValueService;

    /// <summary>
    /// Сервис фильтрации элементов массива, доступных для debug-чтения.
    /// </summary>
    private readonly ISelectAvailableToDebugElementsService _selectAvailableToDebugElementsService;

    /// <summary>
    /// Сервис проверки возможности записи элементов массива для указанной пары PIN-ов.
    /// </summary>
    private readonly IArrayWritingAvailabilityService _arrayWritingAvailabilityService;

    /// <summary>
    /// Сервис управления debug-чтением/фиксацией видимых элементов массива.
    /// </summary>
    private readonly IDisplayedArrayElementsDebuggingService _displayedArrayElementsDebuggingService;

    /// <summary>
    /// Shape PIN-а массива, для которого принимаются решения о доступности debug-записи.
    /// </summary>
    private readonly IOnlineDebugArrayPinShape _arrayPinShape;

    /// <summary>
    /// Тип элемента массива.
    /// </summary>
    private readonly VariableType _elementType;

    /// <summary>
    /// Диапазоны индексов массива.
    /// </summary>
    private readonly IReadOnlyList<ArrayRange> _ranges;

    /// <summary>
    /// Свободный размер буфера команд online-отладки.
    /// </summary>
    private readonly int _commandsBufferAvailableSize;

    /// <summary>
    /// Макет стека, в котором размещается массив.
    /// </summary>
    private readonly ArrayStackLayout _layout;
    /// <summary>
    /// Notification sink used only when the command buffer cannot hold a single command.
    /// </summary>
    private readonly IShowingMessage _showingMessage;

    /// <summary>
    /// Текущие полные значения массива в порядке элементов навигатора.
    /// </summary>
    public byte[] Values => GetValues();

    /// <summary>
    /// Является ли значение фиксированным.
    /// </summary>
    public bool? IsFixedValue
    {
        // null on the view model side means the rows are mixed, some pinned and some not.
        get => _viewModel.AreAllValuesFixed;
        set => _viewModel.AreAllValuesFixed = value;
    }

    /// <summary>
    /// Фиксация видимых элементов в порядке чтения(индексация с 0 для первого видимого элемента).
    /// </summary>
    public IEnumerable<bool> FixationByValues
    {
        // Element 0 of this sequence is the first visible row, not array index 0.
        get => _viewModel.FixationByRows;
        set => _viewModel.FixationByRows = value;
    }

    /// <summary>
    /// Текущий user input обновлённых извне строк по индексу view model.
    /// Помогает отличить уже принятое устройством значение от новой ручной правки.
    /// </summary>
    private readonly Dictionary<int, byte[]> _lastValueFromExternalByRowIndex = new();

    /// <summary>
    /// Инициализирует presenter массива online-отладки.
    /// Подписывает form model на изменения видимого окна и пользовательского ввода,
    /// затем проверяет, вмещается ли хотя бы одна команда в буфер.
    /// </summary>
    /// <param name="viewModel">Form model массива.</param>
    /// <param name="changeFbValueService">Service modal editor-а массива.</param>
    /// <param name="selectAvailableToDebugElementsService">Service фильтрации элементов массива, доступных для debug-чтения.</param>
    /// <param name="arrayWritingAvailabilityService">Service фильтрации элементов массива, доступных для debug-записи.</param>
    /// <param name="displayedArrayElementsDebuggingService">Service debug-команд видимых элементов массива.</param>
    /// <param name="arrayPinShape">Shape PIN-а массива.</param>
    /// <param name="elementType">Тип элемента массива.</param>
    /// <param name="ranges">Диапазоны индексов массива.</param>
    /// <param name="commandsBufferAvailableSize">Доступный размер буфера</param>
    /// <param name="layout">Макет массива в стеке.</param>
    /// <param name="showingMessage">Менеджер показа уведомлений.</param>
    public NumericArrayFbValuePresenter(
        NumericArrayFbValueViewModel viewModel,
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
        _selectAvailableToDebugElementsService = selectAvailableToDebugElementsService ??
                                                 throw new ArgumentNullException(
                                                     nameof(selectAvailableToDebugElementsService));
        _arrayWritingAvailabilityService =
            arrayWritingAvailabilityService ?? throw new ArgumentNullException(nameof(arrayWritingAvailabilityService));
        _displayedArrayElementsDebuggingService = displayedArrayElementsDebuggingService ??
                                                  throw new ArgumentNullException(
                                                      nameof(displayedArrayElementsDebuggingService));
        _arrayPinShape = arrayPinShape ?? throw new ArgumentNullException(nameof(arrayPinShape));
        _elementType = elementType;
        // ranges is not null-checked, yet CalculateAndApplyAvailability and GetValues both
        // enumerate it, and First() throws on an empty list.
        _ranges = ranges;
        _commandsBufferAvailableSize = commandsBufferAvailableSize;
        _layout = layout ?? throw new ArgumentNullException(nameof(layout));
        _showingMessage = showingMessage ?? throw new ArgumentNullException(nameof(showingMessage));

        // Scrolling the visible window changes which elements can be read, so availability is
        // recomputed on every VisibleElementIndexes change.
        _viewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(NumericArrayFbValueViewModel.VisibleElementIndexes)) CalculateAndApplyAvailability();
        };
        _viewModel.FixationChanged += (_, _) =>
        {
            CalculateAndApplyAvailability();
        };
        // The baseline for each row is taken before any user edit, so a later edit can be compared
        // against the value the device last reported.
        foreach (var row in _viewModel.Rows)
        {
            row.ValueEditorViewModel.UserInputChanged += (_, _) => OnRowUserInputChanged(row);
            row.PropertyChanged += OnRowPropertyChanged;
            // Keyed by RowIndex; OnRowUserInputChanged indexes this dictionary directly and would
            // throw for a row added after construction.
            _lastValueFromExternalByRowIndex[row.RowIndex] = ConvertRowValue(row.ValueEditorViewModel.UserInput);
        }
        // Runs last so every field is set before a notification can appear.
        NotifyIfNoCommandsFit();
    }

    /// <summary>
    /// Показывает единый окно изменения значения элементов массива
    /// и синхронизирует состояние режима отладки в соответствии результатом выбора.
    /// </summary>
    /// <param name="parent">Родительская форма.</param>
    /// <returns><see langword="true"/>, если было внесены изменения; иначе <see langword="false"/>.</returns>
    public bool ChangeValue(IWin32Window parent)
    {
        return _changeFbValueService.ShowView(_viewModel, _elementType, parent) == true;
    }

    /// <summary>
    /// Обрабатывает пользовательское изменение одной строки массива.
    /// </summary>
    /// <param name="row">Строка, где было изменено значение.</param>
    private void OnRowUserInputChanged(NumericArrayRowViewModel row)
    {
        // Device-driven updates only refresh the baseline; treating them as edits would queue a
        // write of the value the device just sent.
        if (row.IsUpdatedFromExternal)
        {
            // Это обновление не содержит ручного изменения, чтобы не запускать перерасчет доступности.
            _lastValueFromExternalByRowIndex[row.RowIndex] = ConvertRowValue(row.ValueEditorViewModel.UserInput);
            return;
        }

        // При видимом предупреждении ввод считается ручной правкой.
        if (row.ValueEditorViewModel.IsWarningVisible)
        {
            // While the warning is visible the input may not convert cleanly, so the byte
            // comparison is skipped and the row counts as edited.
            row.IsUpdatedByInput = true;
        }
        else
        {
            var currentValue = ConvertRowValue(row.ValueEditorViewModel.UserInput);
            // A row that is edited back to the device value is no longer marked as updated, so its
            // pending write is dropped.
            row.IsUpdatedByInput = !_lastValueFromExternalByRowIndex[row.RowIndex].SequenceEqual(currentValue);
        }

        // Availability is recomputed only for real edits; clearing the flag still reaches it
        // through OnRowPropertyChanged.
        if (row.IsUpdatedByInput)
            CalculateAndApplyAvailability();
    }

    /// <summary>
    /// Обновляет доступность видимого набора элементов массива
    /// при формировании строки, изменении пользовательского ввода.
    /// </summary>
    /// <param name="sender">Источник события.</param>
    /// <param name="e">Аргументы события.</param>
    private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(NumericArrayRowViewModel.IsUpdatedByInput))
        {
            return;
        }

        CalculateAndApplyAvailability();
    }
    /// <summary>
    /// Пересчитывает доступность PIN-а и строк массива
    /// для выбранных способов отображения
    /// и применяет результат к view model.
    /// </summary>
    private void CalculateAndApplyAvailability()
    {
        // A negative instruction number means the pin has no debug instruction yet, so no commands
        // can be built.
        var arrayLastDebugInstructionNumber = _arrayPinShape.NextInstructionNumber;
        if (arrayLastDebugInstructionNumber < 0)
            return;
        var startIndex = _ranges.First().StartIndex;
        var visible = _viewModel.VisibleElementIndexes;
        // An empty window or one wider than DisplayedRangeSize (8) is ignored instead of being
        // sent to the services.
        if (visible == null || visible.Count == 0 || visible.Count > DisplayedRangeSize)
        {
            // Сервис доступности работает не более чем с DisplayedRangeSize видимыми элементами.
            return;
        }
        // Writing-индексы берутся из строк, помеченных для debug-записи.
        IEnumerable<uint> EnumerateWritingIndexes()
        {
            for (var index = 0; index < _viewModel.Rows.Count; index++)
            {
                var row = _viewModel.Rows[index];
                if (!row.IsFixed && !row.IsUpdatedByInput) continue;
                // The row position is shifted by the first range start. For example, StartIndex 5
                // with row 2 gives element 7. Only the first range is used, so this assumes
                // contiguous ranges.
                yield return (uint)(index + startIndex);
            }
        }
        // Materialised once because the array is passed to two services and also copied into a
        // set.
        var writingIndexes = EnumerateWritingIndexes().ToArray();

        // Written to the view model before read availability is calculated, so the UI reflects
        // write capacity even when no reads fit.
        _viewModel.IsBufferSizeEnough = _arrayWritingAvailabilityService.CanFitWritingCommands(_arrayPinShape, writingIndexes, _layout);
        var writingSet = new HashSet<uint>(writingIndexes);
        // Debug-read выбирается из видимого окна массива.
        var availability = _selectAvailableToDebugElementsService.CalculateAvailability(visible, writingIndexes,
                _commandsBufferAvailableSize, _layout, _arrayPinShape);
        // Доступность: строки доступные для записи или уже записываемые и принадлежащие видимому набору.
        ApplyRowsAvailability(availability.Writable, writingSet, visible);
        // Debug-commands к прибору читают только доступные для чтения элементы.
        var readIndexes = availability.Readable.Select(item => (int)item);
        var readRequest = new DisplayedArrayElementsReadRequest(readIndexes, _layout, arrayLastDebugInstructionNumber,
            _arrayPinShape, new NumericArrayElementsValuesUpdater(_viewModel, _layout));
        _displayedArrayElementsDebuggingService.UpdateReadDebuggingCommands(readRequest);
    }

    /// <summary>
    /// Показывает предупреждение, если буфер команд вообще не вмещает ни одной команды.
    /// </summary>
    private void NotifyIfNoCommandsFit()
    {
        if (_commandsBufferAvailableSize > 0)
            return;

        _showingMessage.ShowNotification(Brand.Current.AppTitle,
            Properties.Resources.CommandBlockBufferOverflow,
            JalmenexSystemImages.Exclamation);
    }

    /// <summary>
    /// Разрешает или запрещает редактирование строк в зависимости от доступности их элементов.
    /// </summary>
    /// <param name="writable">Индексы, доступные для записи.</param>
    /// <param name="writingSet">Индексы, уже требующие записи.</param>
    /// <param name="visible">Индексы элементов, видимые в окне массива.</param>
    private void ApplyRowsAvailability(
        IReadOnlyList<uint> writable,
        HashSet<uint> writingSet,
        IReadOnlyList<uint> visible)
    {
        var writableSet = writable.ToHashSet();
        var visibleSet = visible.ToHashSet();
        foreach (var row in _viewModel.Rows)
        {
            var elementIndex = (uint)row.ElementIndex;
            if (!visibleSet.Contains(elementIndex))
                continue;
            // A row that is already pending a write stays editable even when the service no longer
            // reports it as writable, so the user can still undo it.
            var isEditable = writableSet.Contains(elementIndex) || writingSet.Contains(elementIndex);
            row.IsInputEnabled = isEditable;
            row.IsFixationEnabled = isEditable;
        }
    }
    /// <summary>
    /// Возвращает debug-значение массива, готовое для сохранения/передачи в приложение:
    /// диапазоны, runtime value, начальный индекс отладки и массив фиксаций.
    /// </summary>
    /// <returns>Debug-значение массива.</returns>
    public ArrayDebugValue GetDebugValue()
    {
        // Offset 0 together with FixationByValues: pin flags are relative to the first visible
        // row.
        return new ArrayDebugValue(_ranges, _elementType, GetValues(), 0, FixationByValues.ToArray());
    }
    /// <summary>
    /// Sends pinned values and one-off edited values as write commands; only runs while Apply is
    /// enabled and the pin has an instruction.
    /// </summary>
    public void UpdateWriteDebuggingCommandsAfterApply()
    {
        if (!_viewModel.IsApplyEnabled)
        {
            return;
        }

        var lastDebugInstructionNumber = _arrayPinShape.NextInstructionNumber;
        if (lastDebugInstructionNumber < 0)
            return;

        var fixedIndexes = new List<int>();
        var inputWriteIndexes = new List<int>();
        var fixedValues = new List<byte[]>();
        var inputWriteValues = new List<byte[]>();

        foreach (var row in _viewModel.Rows)
        {
            var value = ConvertRowValue(row.ValueEditorViewModel.UserInput);
            // A pinned row goes only into the fixed lists, even if it was also edited.
            if (row.IsFixed)
            {
                fixedIndexes.Add(row.ElementIndex);
                fixedValues.Add(value);
            }
            else if (row.IsUpdatedByInput)
            {
                inputWriteIndexes.Add(row.ElementIndex);
                inputWriteValues.Add(value);
            }
        }

        var writeRequest = new DisplayedArrayElementsWriteRequest(fixedIndexes, inputWriteIndexes, fixedValues,
            inputWriteValues, _layout, lastDebugInstructionNumber, _arrayPinShape);
        _displayedArrayElementsDebuggingService.UpdateWriteDebuggingCommands(writeRequest);
    }


    /// <summary>
    /// Собирает все строки представления в текущий байтовый массив значений.
    /// </summary>
    /// <returns>Текущие значения всего массива в порядке следования его элементов.</returns>
    private byte[] GetValues()
    {
        // Size is the element count across all inclusive ranges times the element width. For
        // example, ranges 0..3 and 10..11 with 4 bytes each give (4+2)*4 = 24.
        var result = new byte[_ranges.Sum(arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1) *
                              _layout.BytesPerElement];
        int elementIndex = 0;
        // Assumes Rows are in array order and that their count matches the ranges; more rows would
        // overrun result.
        foreach (var item in _viewModel.Rows)
        {
            var value = item.ValueEditorViewModel.UserInput;
            // Copies exactly BytesPerElement bytes, so a converter output shorter than the layout
            // width throws.
            Buffer.BlockCopy(VariableValueConverter.Instance.ConvertFrom(value, _elementType), 0, result,
                elementIndex,
                _layout.BytesPerElement);
            elementIndex += _layout.BytesPerElement;
        }

        return result;
    }

    /// <summary>
    /// Преобразует пользовательский ввод строки в байтовое представление одного элемента массива.
    /// </summary>
    /// <param name="rowValue">Пользовательский ввод строки.</param>
    /// <returns>Байтовое представление одного элемента массива.</returns>
    private byte[] ConvertRowValue(string rowValue)
    {
        return VariableValueConverter.Instance.ConvertFrom(rowValue, _elementType);
    }
}
