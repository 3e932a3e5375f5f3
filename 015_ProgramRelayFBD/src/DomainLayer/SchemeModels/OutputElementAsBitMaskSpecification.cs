/*
 * The output-side counterpart of the input bit-mask rule. UsedBitMask set to true or false is
 * returned as is. Only when it is null does the element's sole variable descriptor get resolved in
 * the program, giving true for Binary.
 */
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Elements.DynamicElements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
internal sealed class OutputElementAsBitMaskSpecification : ISpecification<BaseOutputDynamicElement>
{
    public OutputElementAsBitMaskSpecification(ProgramCode program)
    {
        _program = program;
    }
        
    public bool IsSatisfied(BaseOutputDynamicElement entity)
    {
        bool? usedBitMask = entity.UsedBitMask;

        if (!usedBitMask.HasValue)
        {
            return GetVariableType(entity) == VariableType.Binary;
        }

        return usedBitMask.Value;
    }

    private VariableType GetVariableType(IVariableDescriptorContainer container)
    {
        // Zero or several descriptors make Single throw. An unresolved variable yields NotAssigned
        // and therefore false.
        BaseVariable? latentVariable = container.GetVariableDescriptors().Cast<BaseVariableInfo>().Single().GetRealVariable(_program);
        return latentVariable?.Template.ValueType ?? VariableType.NotAssigned;
    }

    private readonly ProgramCode _program;
}
