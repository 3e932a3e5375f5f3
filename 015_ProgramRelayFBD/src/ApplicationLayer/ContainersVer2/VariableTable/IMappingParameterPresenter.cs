/*
 * Presenter side of the mapping-parameter panel. It shows a variable's properties or an empty
 * panel, refreshes the view model or the mapping type list, and reports which variable is
 * selected. It can also show a default value error dialog that returns a bool.
 */
using ProgramRelayFBD.Annotations;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable
{
    public interface IMappingParameterPresenter
    {
        /// <summary>
        /// parameterData may be null, as CanBeNull marks, so a variable can still be shown with its
        /// type, path hints and enum values.
        /// </summary>
        void ShowMappingParameterProperties([CanBeNull] MappingParameter parameterData, Guid variableUId, VariableType variableType, IEnumerable<string> pathHints, IEnumerable<(ushort Order, string Value)> enumValues);
        void ShowEmptyPropeties();
        void UpdateViewModel(MappingParameter parameter, Guid variableUId);
        void UpdateMappingTypeCollection(VariableType variableType, Guid variableUId);
        bool ShowDefaultValueErrorDialog(string variableName, string newDefaultValue);
        Guid GetSelectedVariableUniqueId();
        /// <summary>
        /// Shows again the limits of the variable on the panel, after its default value has been
        /// accepted.
        /// </summary>
        void UpdateMinAndMaxValueByDefault();
    }
}
