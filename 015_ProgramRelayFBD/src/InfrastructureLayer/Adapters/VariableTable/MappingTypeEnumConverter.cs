/*
 * Fills the property grid's MappingType drop-down with only the values the edited view model lists
 * in SupportedMappingTypes.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using System;
using System.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class MappingTypeEnumConverter : Jalmenex.ExternalInterfaces.EnumTypeConverter
    {
        public MappingTypeEnumConverter(Type type) : base(type)
        {
        }

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            // A context whose instance is not a MappingParameterViewModel throws
            // InvalidOperationException.
            var viewModel = (context!.Instance as MappingParameterViewModel) ?? throw new InvalidOperationException();
            return new StandardValuesCollection(viewModel.SupportedMappingTypes);
        }
    }
}
