/*
 * Holds, in get-only properties set once by the constructor, a dynamic input element's state: the
 * base element snapshot, its input variable index, module and company names, type extension,
 * optional bit-mask flag and serialized model data.
 */
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

public sealed class InputDynamicElementSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public int InputVariableIndex { get; }
    public string ModuleName { get; }
    public string Company { get; }
    public string ModelSerializedData { get; }
    public VariableTypeExtension TypeExtension { get; }

    /// <summary>
    /// Nullable, so it carries a third, unset state besides true and false.
    /// </summary>
    public bool? UsedBitMask { get; }

    public InputDynamicElementSnapshot(ElementSnapshot elementSnapshot, int inputVariableIndex,
        string moduleName, string company, VariableTypeExtension typeExtension, bool? usedBitMask,
        string modelSerializedData)
    {
        ElementSnapshot = elementSnapshot;
        InputVariableIndex = inputVariableIndex;
        ModuleName = moduleName;
        Company = company;
        TypeExtension = typeExtension;
        UsedBitMask = usedBitMask;
        ModelSerializedData = modelSerializedData;
    }

}
