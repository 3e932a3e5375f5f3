/*
 * Decodes device bytes into uint or float values on the rows of a numeric array view model.
 * Element i is read at offset i * BytesPerElement, and its row is found by absolute element index.
 * The write goes through the row's UpdateValueFromExternal, so the row decides whether to accept
 * it.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.Presenters;

/// <summary>
/// Updates Float32 or Uint32 cell values from bytes received over the link.
/// </summary>
internal sealed class NumericArrayElementsValuesUpdater : IArrayElementsValuesUpdater
{
    private readonly NumericArrayFbValueViewModel _arrayViewModel;

    private readonly ArrayStackLayout _layout;

    public NumericArrayElementsValuesUpdater(
        NumericArrayFbValueViewModel arrayViewModel,
        ArrayStackLayout layout)
    {
        _arrayViewModel = arrayViewModel ?? throw new ArgumentNullException(nameof(arrayViewModel));
        _layout = layout ?? throw new ArgumentNullException(nameof(layout));
    }

    public void SetElementsValues(byte[] arrayElementsValues, int startElementIndex, int elementsCount)
    {
        if (arrayElementsValues == null)
        {
            throw new ArgumentNullException(nameof(arrayElementsValues));
        }

        for (var i = 0; i < elementsCount; i++)
        {
            // offset is declared inside the loop body, so each lambda captures its own value. With
            // 4 bytes per element, element 3 reads from offset 12.
            var offset = i * _layout.BytesPerElement;
            var elementIndex = startElementIndex + i;

            var row = _arrayViewModel.Rows.FirstOrDefault(r => r.ElementIndex == elementIndex);
            // The lambda runs only if the row is not fixed, not edited by input and not being
            // edited.
            row?.UpdateValueFromExternal(() => ApplyBytesToEditor(row.ValueEditorViewModel, arrayElementsValues, offset));
        }
    }

    /// <summary>
    /// Reads 4 bytes at offset in the machine's byte order, so offset + 4 must lie within the
    /// array. Any editor type other than uint or float throws NotSupportedException.
    /// </summary>
    private static void ApplyBytesToEditor(NumericFbValueViewModel viewModel, byte[] bytes, int offset)
    {
        switch (viewModel)
        {
            case UintFbValueViewModel uintVm:
                uintVm.Value = BitConverter.ToUInt32(bytes, offset);
                break;
            case FloatFbValueViewModel floatVm:
                floatVm.Value = BitConverter.ToSingle(bytes, offset);
                break;
            default:
                throw new NotSupportedException(nameof(viewModel));
        }
    }
}
