/*
 * Holds, in get-only properties fixed by the constructor, a module input element's state. It
 * records the base element snapshot, input variable index, module and company names, the extension
 * module's Guid, its type extension, serialized model data and a snapshot of the module variable's
 * information. Unlike the dynamic input snapshot, it has no bit-mask flag.
 */
using System;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

public sealed class ModuleInputElementSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public int InputVariableIndex { get; }
    public string ModuleName { get; }
    public string Company { get; }
    /// <summary>
    /// Identifies the extension module that the input belongs to, separately from the module and
    /// company name strings.
    /// </summary>
    public Guid ExtensionModuleUId { get; }
    public VariableTypeExtension TypeExtension { get; }
    public string ModelSerializedData { get; }

    public ModuleVariableInfoSnapshot VariableInfoSnapshot { get; }

    public ModuleInputElementSnapshot(ElementSnapshot elementSnapshot, int inputVariableIndex,
        string moduleName, string company, Guid extensionModuleUId, VariableTypeExtension typeExtension,
        string modelSerializedData, ModuleVariableInfoSnapshot variableInfoSnapshot)
    {
        ElementSnapshot = elementSnapshot;
        InputVariableIndex = inputVariableIndex;
        ModuleName = moduleName;
        Company = company;
        ExtensionModuleUId = extensionModuleUId;
        TypeExtension = typeExtension;
        ModelSerializedData = modelSerializedData;
        VariableInfoSnapshot = variableInfoSnapshot;
    }
}
