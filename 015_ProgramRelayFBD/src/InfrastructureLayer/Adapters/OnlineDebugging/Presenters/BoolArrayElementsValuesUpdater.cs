/*
 * Turns bytes read from the device into boolean values on the rows of a Bool array view model.
 * Each element takes BytesPerElement bytes, and only the first byte of each element is checked.
 * Rows are found by absolute element index, and an element with no matching row is skipped.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

/// <summary>
/// Updates Bool cell values from bytes received over the link. 
/// </summary>
internal sealed class BoolArrayElementsValuesUpdater : IArrayElementsValuesUpdater
{
    private readonly BoolArrayFbValueViewModel _arrayViewModel;

    private readonly ArrayStackLayout _layout;


    public BoolArrayElementsValuesUpdater(BoolArrayFbValueViewModel arrayViewModel, ArrayStackLayout layout)
    {
        _arrayViewModel = arrayViewModel ?? throw new ArgumentNullException(nameof(arrayViewModel));
        _layout = layout ?? throw new ArgumentNullException(nameof(layout));
    }


    public void SetElementsValues(byte[] bytes, int startElementIndex, int elementsCount)
    {
        if (bytes == null)
        {
            throw new ArgumentNullException(nameof(bytes));
        }

        // Element i starts at byte i * BytesPerElement. With a 4-byte layout, element 2 reads
        // bytes[8]. The array must reach that offset for every element, or indexing throws.
        for (var i = 0; i < elementsCount; i++)
        {
            // byte 0 - false, any other - true
            var boolValue = bytes[i * _layout.BytesPerElement] != 0;
            var elementIndex = startElementIndex + i;

            // The match is on ElementIndex, not on row position, so startElementIndex is an array
            // index, not a row number. Each element costs one linear search over Rows.
            var row = _arrayViewModel.Rows.FirstOrDefault(r => r.ElementIndex == elementIndex);
            row?.UpdateValueFromExternal(boolValue);
        }
    }
}
