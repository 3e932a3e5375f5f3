/*
 * Keeps references from visualization elements to variables, keyed by variable and target unique
 * ids. It can add or remove a reference, change its path or action, or seed everything from a
 * references data object.
 */
using System;
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IChangeVariableReferenceFromVisualization
    {
        void AddReference(Guid variableUId, VariableReferenceFromVisualization reference);
        void RemoveReference(Guid variableUId, Guid targetUId);
        /// <summary>
        /// A path change is located by the target id alone, without a variable id.
        /// </summary>
        void ChangeReferencePath(string newPath, Guid targetUId);
        void ChangeVariableReferenceAction(Guid variableUniqueId, ReferenceAction newAction, Guid targetUniqueId);
        void InitializeReferences(VariablesReferencesData variablesReferencesData);
    }


}
