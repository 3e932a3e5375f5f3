/*
 * Holds, in get-only properties fixed by the constructor, a dynamic output element's state: the
 * base element snapshot, output variable index, module and company names, serialized model data,
 * optional bit-mask flag and execution order.
 */
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

public sealed class OutputDynamicElementSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public int OutputVariableIndex { get; }
    public string ModuleName { get; }
    public string Company { get; }
    public string ModelSerializedData { get; }
    public bool? UsedBitMask { get; }
    public int OrderExecution { get; }

    /// <summary>
    /// The parameter order differs from the property order: serialized model data comes last, after
    /// the execution order, so positional callers must follow this signature.
    /// </summary>
    public OutputDynamicElementSnapshot(ElementSnapshot elementSnapshot, int outputVariableIndex,
        string moduleName, string company, bool? usedBitMask, int orderExecution, string modelSerializedData)
    {
        ElementSnapshot = elementSnapshot;
        OutputVariableIndex = outputVariableIndex;
        ModuleName = moduleName;
        Company = company;
        UsedBitMask = usedBitMask;
        OrderExecution = orderExecution;
        ModelSerializedData = modelSerializedData;
    }
}
