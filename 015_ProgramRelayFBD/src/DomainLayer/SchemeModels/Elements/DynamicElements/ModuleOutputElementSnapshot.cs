/*
 * Holds, in get-only properties fixed by the constructor, a module output element's state. It
 * records the base element snapshot, output variable index, module and company names, the
 * extension module's Guid, serialized model data, execution order, an optional bit-mask flag and
 * the module variable's snapshot. Unlike the module input snapshot, it carries an execution order
 * and a bit-mask flag but no type extension.
 */
using System;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

public sealed class ModuleOutputElementSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public int OutputVariableIndex { get; }
    public string ModuleName { get; }
    public string Company { get; }
    public Guid ExtensionModuleUId { get; }
    public string ModelSerializedData { get; }
    public int ExecutionOrder { get; }
    /// <summary>
    /// Nullable, so it carries a third, unset state besides true and false.
    /// </summary>
    public bool? UsedBitMask { get; }

    public ModuleVariableInfoSnapshot VariableInfoSnapshot { get; }

    public ModuleOutputElementSnapshot(ElementSnapshot elementSnapshot, int outputVariableIndex,
        string moduleName, string company,
        Guid extensionModuleUId, string modelSerializedData, int executionOrder, bool? usedBitMask,
        ModuleVariableInfoSnapshot variableInfoSnapshot)
    {
        ElementSnapshot = elementSnapshot;
        OutputVariableIndex = outputVariableIndex;
        ModuleName = moduleName;
        Company = company;
        ExtensionModuleUId = extensionModuleUId;
        ModelSerializedData = modelSerializedData;
        ExecutionOrder = executionOrder;
        UsedBitMask = usedBitMask;
        VariableInfoSnapshot = variableInfoSnapshot;
    }
}
