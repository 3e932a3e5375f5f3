/*
 * Edits a variable's mapping-parameter properties, with each change addressed by the variable's
 * unique id. Limit, mapping type and enum value changes take a variable-type formatter, and
 * mapping type and enum changes also take a view-model refresher.
 */
using System;
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    public interface IMappingParameterComponent
    {
        void ShowPropertiesByVariableUId(Guid variableUId);
        void ChangeName(string name, Guid variableUId);
        void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter);
        void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter);
        void ChangeVisible(Visibility visibility, Guid variableUId);
        void ChangeEditableByNetwork(Editable editable, Guid variableUId);
        void ChangeArchivable(bool archivable, Guid variableUId);
        /// <summary>
        /// ChangeMappingType and ChangePath return a value to the caller. The enum values here are
        /// a mutable List of value and name pairs.
        /// </summary>
        MappingTypeEnum ChangeMappingType(MappingTypeEnum mappingType, Guid variableUId, List<(ushort value, string name)> enumValues, IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel);
        string ChangePath(string path, Guid variableUId);
        void ChangeEnumValues(IEnumerable<(ushort value, string name)> enumValues, Guid variableGuid, IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel);
    }
}
