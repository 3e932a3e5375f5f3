/*
 * Computes how much SystemRetain memory the program generator must reserve, and reserves it. If
 * the main device's architecture has no SystemRetain storage, both public methods return without
 * reserving anything. CalculateByVariables walks the retained additional variables in address
 * order, adds the padded size of each one IsUsed accepts to a running offset, and reserves a
 * single block for the total. CalculateByExtensionModules instead reserves one block per extension
 * module, sized from that module's container descriptions.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class CalculateSystemRetainUsage
    {
        public void CalculateByVariables(IVariableInfoRepository variableRepo, ProgramCode program, IMappingParameterRepository mappingParameterRepo)
        {
            var deviceDescription = program.Generator.DeviceDescription;

            if (IsSystemRetainNotDefined(deviceDescription))
            {
                return;
            }

            var actualSystemRetainVariablesSize = 0;
            // Each retained additional variable must have a linked variable, or
            // InvalidOperationException is thrown. The pairs are sorted with
            // VariableAddressComparer so that padding builds up in the same order the variables
            // sit in memory.
            foreach (var (variableInfo, realVariable) in variableRepo.GetAdditionalVariables()
                .Where(item => item.StorageType == StorageType.Retain && item.IsRetain)
                .Select(item => (variableRepo.GetByUniqueId(item.LinkedVariableUId) ?? throw new InvalidOperationException(), item.GetRealVariable(program)))
                .OrderBy(item => (realVariable: item.Item2, mappingParameter: item.Item1 != null ? mappingParameterRepo.LoadByVariableUniqueId(item.Item1.UniqueId) : null), VariableAddressComparer.InstanceByVariable))
            {
                // Variables IsUsed rejects add nothing and do not move the offset, so the next
                // used variable is padded against the last used one.
                if (IsUsed(variableInfo, mappingParameterRepo))
                {
                    // The running total is both the result and the offset passed to
                    // AllocateVariable, so each variable's padding depends on all the used
                    // variables before it.
                    actualSystemRetainVariablesSize += AllocateVariable(realVariable, actualSystemRetainVariablesSize, deviceDescription.Architecture.Alignment);
                }
            }

            ReserveMemoryBlock(actualSystemRetainVariablesSize, program, deviceDescription.Architecture.Alignment);
        }

        public void CalculateByExtensionModules(IEnumerable<DeviceExtensionModel> extensionModuleModels, ProgramCode program)
        {
            if (IsSystemRetainNotDefined(program.Generator.DeviceDescription))
            {
                return;
            }

            foreach (var extensionModel in extensionModuleModels)
            {
                var deviceDescription = extensionModel.DeviceDescription;

                // Each container description is padded on its own, starting from offset 0, and the
                // padded values are summed. They are not laid out one after another.
                var totalRetainSize = deviceDescription.DeviceFamily.ContainerDescriptions.Sum
                    (item => item.InitialSystemRetainValue + Bingo.GetPadding(0, item.InitialSystemRetainValue, deviceDescription.Architecture.Alignment));

                ReserveMemoryBlock(totalRetainSize, program, deviceDescription.Architecture.Alignment);
            }
        }

        /// <summary>
        /// Returns true when no storage description has type SystemRetain. This includes the case
        /// of an empty description list, because All is true on an empty sequence.
        /// </summary>
        private static bool IsSystemRetainNotDefined(DeviceDescription deviceDescription)
        {
            return deviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.SystemRetain);
        }

        /// <summary>
        /// Returns the padding Bingo.GetPadding gives for this offset plus the size of the
        /// variable's value type. The caller adds this to its running offset.
        /// </summary>
        private static int AllocateVariable(BaseVariable realVariable, int size, int alignment)
        {
            var variableSizeWithoutPadding = Architecture.SizeOf(realVariable.Template.ValueType);
            return Bingo.GetPadding(size, variableSizeWithoutPadding, alignment) + variableSizeWithoutPadding;
        }

        private static void ReserveMemoryBlock(int size, ProgramCode program, int alignment)
        {
            // The total is extended by Bingo.GetPadding with the alignment passed as the size,
            // before the block is requested.
            program.Generator.ReserveMemoryBlock(StorageType.SystemRetain, size + Bingo.GetPadding(size, alignment, alignment));
        }

        /// <summary>
        /// Only external references count, grouped by the name of their concrete type. Any
        /// reference group not named in a switch throws NotSupportedException, but Any stops at the
        /// first true, so later groups may go unchecked. A network variable is used when a
        /// visualization group resolves to ReadWrite, when it has no MappingParameter, or when its
        /// MappingParameter is editable. A standard variable with no external references is not
        /// used. Any other variable kind is never used.
        /// </summary>
        private static bool IsUsed(BaseVariableInfo variableInfo, IMappingParameterRepository mappingParameterRepo)
        {
            var references = variableInfo
                .GetReferences()
                .Where(item => item.IsExternal())
                .GroupBy(item => item.GetType().Name)
                .ToList();

            var determineReferenceAction = new DetermineReferenceActionService();
            return variableInfo switch
            {
                NetworkVariableInfo => references.Any(item => item.Key switch
                {
                    "VariableReferenceFromVisualization" => determineReferenceAction.DetermineByReferencesFromVisualization(item.Cast<VariableReferenceFromVisualization>()) == ReferenceAction.ReadWrite,
                    _ => throw new NotSupportedException()
                }) || mappingParameterRepo.LoadByVariableUniqueId(variableInfo.UniqueId) is not MappingParameter mappingParameter || mappingParameter.IsEditable,
                StandardVariableInfo => references.Any(
                    item => item.Key switch
                    {
                        "VariableReferenceFromContainer" => item.Any(r => r.ReferenceAction == ReferenceAction.Read),
                        "VariableReferenceFromVisualization" => determineReferenceAction.DetermineByReferencesFromVisualization(item.Cast<VariableReferenceFromVisualization>()) == ReferenceAction.ReadWrite,
                        "VariableAsCommandReferenceFromVariable" => false,
                        "VariableReferenceFromSlaveDevice" => item.Any(r => r.ReferenceAction == ReferenceAction.Write),
                        _ => throw new NotSupportedException()
                    }),
                _ => false
            };
        }
    }
}
