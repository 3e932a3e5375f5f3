/*
 * Creates presenters for online-debug values of function-block pins. Scalar pins get a presenter
 * chosen by variable type. Array pins have their raw byte buffer decoded into one row view model
 * per element, and those rows are wrapped in an array view model and presenter. Each presenter
 * receives its own new ChangeFbValueService. All array presenters share the services injected into
 * the constructor. Bool and QBit map to the boolean presenters, UInt and Float to numeric ones,
 * and any other type throws ArgumentException.
 */
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Converters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Validation;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;


namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

public class FbValuePresenterFactory : IFbValuePresenterFactory
{
    #region Ctor

    public FbValuePresenterFactory(ISelectAvailableToDebugElementsService selectAvailableToDebugElementsService,
        IArrayWritingAvailabilityService arrayWritingAvailabilityService,
        IDisplayedArrayElementsDebuggingService displayedArrayElementsDebuggingService,
        IShowingMessage showingMessage)
    {
        _selectAvailableToDebugElementsService = selectAvailableToDebugElementsService
            ?? throw new ArgumentNullException(nameof(selectAvailableToDebugElementsService));
        _arrayWritingAvailabilityService = arrayWritingAvailabilityService
            ?? throw new ArgumentNullException(nameof(arrayWritingAvailabilityService));
        _displayedArrayElementsDebuggingService = displayedArrayElementsDebuggingService
            ?? throw new ArgumentNullException(nameof(displayedArrayElementsDebuggingService));
        _showingMessage = showingMessage
            ?? throw new ArgumentNullException(nameof(showingMessage));
        // Created once, then shared by every float presenter, float view model and float validator
        // this factory builds.
        _floatStringConverter = new FloatStringConverter();
    }

    #endregion

    #region IFbValuePresenterFactory members

    public IFbValuePresenter CreatePresenter(VariableType variableType, string preferredValue, Element parentElement)
    {
        return variableType switch
        {
            VariableType.UInt => new UintFbValuePresenter(new ChangeFbValueService(), preferredValue, variableType, parentElement),
            VariableType.Float => new FloatFbValuePresenter(new ChangeFbValueService(),
                preferredValue, variableType, parentElement, _floatStringConverter),
            VariableType.Bool or VariableType.QBit => new BoolFbValuePresenter(new ChangeFbValueService(),
                preferredValue, variableType, parentElement),
            _ => throw new ArgumentException(nameof(variableType))
        };
    }

    public IFbArrayValuePresenter CreateArrayPresenter(IOnlineDebugArrayPinShape arrayPinShape, byte[] preferredValues,
        string elementName, ArrayType arrayType, ArrayStackLayout layout, int commandsBufferAvailableSize, bool areAllValuesFixedEnabled)
    {
        var elementType = arrayType.ElementType;
        // Only ranges.First() is used below to size the rows, so there must be at least one range.
        // An empty list throws.
        IReadOnlyList<ArrayRange> ranges = arrayType.Ranges;
        if (ranges.Count == 0)
        {
            throw new InvalidOperationException();
        }
        return CreateForArray(arrayPinShape, elementType, ranges, preferredValues, elementName, commandsBufferAvailableSize, areAllValuesFixedEnabled, layout);
    }

    #endregion

    #region Private methods

    private IFbArrayValuePresenter CreateForArray(IOnlineDebugArrayPinShape arrayPinShape, VariableType elementType,
        IReadOnlyList<ArrayRange> ranges, byte[] values, string variableName, int commandsBufferAvailableSize, bool areAllValuesFixedEnabled,
        ArrayStackLayout layout)
    {
        #region Local functions

        // Element width in the raw buffer for the boolean path. Bool takes 1 byte and QBit 4, so a
        // QBit array of 3 elements spans 12 bytes.
        int GetBytesPerElement(VariableType currentElementType) => currentElementType switch
        {
            VariableType.Bool or VariableType.UChar => 1,
            VariableType.Word => 2,
            VariableType.UInt or VariableType.Float or VariableType.QBit => 4,
            _ => throw new ArgumentException(nameof(currentElementType))
        };

        // Returns a zero-filled buffer when the element lies beyond the data, and a partly filled
        // one when the data ends inside it. For example, with 6 bytes of values, width 4 and index
        // 1, the offset is 4, so 2 bytes are copied and the last 2 stay zero.
        byte[] GetArrayElementValue(int arrayElementIndex, int bytesPerElement)
        {
            var buffer = new byte[bytesPerElement];
            int offset = arrayElementIndex * bytesPerElement;
            if (offset >= values.Length)
            {
                return buffer;
            }

            int copyLength = Math.Min(bytesPerElement, values.Length - offset);
            Buffer.BlockCopy(values, offset, buffer, 0, copyLength);
            return buffer;
        }

        // Uses the layout's element width, not the element type, and copies the element into the
        // start of a StackCellSize buffer. StackCellSize must be at least BytesPerElement for the
        // copy, and at least 4 for the ToUInt32 and ToSingle reads below.
        byte[] GetArrayElementValueAsStackCell(int arrayElementIndex)
        {
            var cell = new byte[layout.StackCellSize];
            byte[] elementValue = GetArrayElementValue(arrayElementIndex, layout.BytesPerElement);
            Buffer.BlockCopy(elementValue, 0, cell, 0, elementValue.Length);
            return cell;
        }

        #endregion

        // Rows are numbered from the first range only. The count is endIndex - startIndex + 1, so
        // StartIndex 5 and EndIndex 7 give 3 rows, with i going from 0 to 2.
        int startIndex = ranges.First().StartIndex;
        int endIndex = ranges.First().EndIndex;

        #region Local functions

        BoolArrayFbValuePresenter CreateForBool()
        {
            var items = new List<BoolArrayRowViewModel>();
            int bytesPerElement = GetBytesPerElement(elementType);

            for (int i = 0; i <= endIndex - startIndex; i++)
            {
                // Only the element's first byte decides the flag, so any non-zero first byte reads
                // as true. For QBit the other 3 bytes are ignored.
                bool value = GetArrayElementValue(i, bytesPerElement)[0] != 0;
                // Each row is given both the range start and its position i in the list, not a
                // combined index.
                items.Add(new BoolArrayRowViewModel(value, startIndex, i, variableName));
            }

            var viewModel = new BoolArrayFbValueViewModel(new ObservableCollection<BoolArrayRowViewModel>(items), areAllValuesFixedEnabled);
            return new BoolArrayFbValuePresenter(viewModel, new ChangeFbValueService(), _selectAvailableToDebugElementsService,
                _arrayWritingAvailabilityService, _displayedArrayElementsDebuggingService, arrayPinShape, elementType, ranges, commandsBufferAvailableSize, layout, _showingMessage);
        }

        NumericArrayFbValuePresenter CreateForLong()
        {
            var items = new List<NumericArrayRowViewModel>();

            for (int i = 0; i <= endIndex - startIndex; i++)
            {
                // Reads 4 bytes from the stack cell as an unsigned value in host byte order and
                // formats it with the current culture's number format.
                string raw = BitConverter.ToUInt32(GetArrayElementValueAsStackCell(i), 0)
                    .ToString(NumberFormatInfo.CurrentInfo);
                // A separate UintFbValueViewModel and validator is created for each row, so each
                // element is edited on its own.
                items.Add(new NumericArrayRowViewModel(startIndex, i, variableName, Resources.LongType,
                    new UintFbValueViewModel(raw, new UintValueValidator(), variableName)));
            }

            var viewModel = new NumericArrayFbValueViewModel(new ObservableCollection<NumericArrayRowViewModel>(items), areAllValuesFixedEnabled);
            return new NumericArrayFbValuePresenter(viewModel, new ChangeFbValueService(), _selectAvailableToDebugElementsService,
                _arrayWritingAvailabilityService, _displayedArrayElementsDebuggingService, arrayPinShape, elementType, ranges, commandsBufferAvailableSize, layout, _showingMessage);
        }

        NumericArrayFbValuePresenter CreateForFloat()
        {
            var items = new List<NumericArrayRowViewModel>();

            for (int i = 0; i <= endIndex - startIndex; i++)
            {
                // The same 4 bytes are reinterpreted as a single-precision float rather than
                // converted from an integer.
                string raw = NativeMethods.FormatFloat(BitConverter.ToSingle(GetArrayElementValueAsStackCell(i), 0));
                items.Add(new NumericArrayRowViewModel(startIndex, i, variableName, Resources.FloatType,
                    new FloatFbValueViewModel(raw, new FloatValueValidator(_floatStringConverter), _floatStringConverter, variableName)));
            }

            var viewModel = new NumericArrayFbValueViewModel(new ObservableCollection<NumericArrayRowViewModel>(items), areAllValuesFixedEnabled);
            return new NumericArrayFbValuePresenter( viewModel, new ChangeFbValueService(), _selectAvailableToDebugElementsService,
                _arrayWritingAvailabilityService, _displayedArrayElementsDebuggingService, arrayPinShape, elementType, ranges, commandsBufferAvailableSize, layout, _showingMessage);
        }

        #endregion

        // Bool and QBit share the boolean row builder, and its byte width differs per type through
        // GetBytesPerElement. UInt and Float use the stack-cell decoding.
        return elementType switch
        {
            VariableType.Bool or VariableType.QBit => CreateForBool(),
            VariableType.UInt => CreateForLong(),
            VariableType.Float => CreateForFloat(),
            _ => throw new ArgumentException(nameof(elementType))
        };
    }

    #endregion

    #region Private fields

    private readonly ISelectAvailableToDebugElementsService _selectAvailableToDebugElementsService;
    private readonly IArrayWritingAvailabilityService _arrayWritingAvailabilityService;
    private readonly IDisplayedArrayElementsDebuggingService _displayedArrayElementsDebuggingService;
    private readonly IShowingMessage _showingMessage;
    private readonly IFloatStringConverter _floatStringConverter;

    #endregion
}
