/*
 * Prepares the logic and link description files for a device family of type ContainersVer2System.
 * The constructor loads both descriptor lists from the family's files. BuildLogicDescriptionAsync
 * generates the logic input/output nodes and writes the logic file.
 * BuildLinkBetweenLogicInputsOutputs wires each device input and output container to its matching
 * logic node in the in-memory link list. The save methods write that list and raw container data
 * to disk. GetLinkDescriptors and GetLogicDescriptors return the builder's own lists, so changes
 * made through them, such as the facade's link writes, are what SaveLinkerDescriptionItems stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using ExtensionMethods = Jalmenex.ProgrammableRelay.ExtensionMethods;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class ContainersVer2ProgramBuilder : Interfaces.IProgramBuilder
    {
        /// <summary>
        /// Bounds given to the VariableIdManager that issues unique parameter ids: the maximum goes
        /// to its constructor and the minimum to MinId.
        /// </summary>
        internal const int MinUniqueParameterId = 1073741824;
        internal const int MaxUniqueParameterId = 1074741824;

        private readonly List<DescriptionItem> _logicDescriptors;
        private readonly List<DescriptionItem> _linkDescriptors;
        private readonly DeviceDescription _deviceDescription;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly VariableIdManager _uniqueParameterIdManager;
        private readonly ContainersVer2System _deviceFamily;

        public ContainersVer2ProgramBuilder(DeviceDescription deviceDescription, IDescriptionItemRepository descriptionItemRepository)
        {
            // Any other family fails with a CompilerException, and a family without a link file
            // name fails with InvalidOperationException, before any file is read.
            _deviceFamily = deviceDescription.DeviceFamily as ContainersVer2System;
            if (_deviceFamily == null)
                throw new CompilerException();
            if (_deviceFamily.LinkFileName == null)
                throw new InvalidOperationException();

            _deviceDescription = deviceDescription;
            _descriptionItemRepository = descriptionItemRepository;
            _uniqueParameterIdManager = new VariableIdManager(MaxUniqueParameterId)
            {
                MinId = MinUniqueParameterId
            };

            // The logic file is read from the family's base directory under the bin path, but the
            // link file is read from the bin path itself. The save methods write back to the same
            // two places.
            var deviceFilesCatalog = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, _deviceFamily.BaseDirectory);
            _logicDescriptors = _descriptionItemRepository.LoadFromFileCopyIfExist(Path.Combine(deviceFilesCatalog, _deviceFamily.LogicFileName)).ToList();
            _linkDescriptors = _descriptionItemRepository.LoadFromFileCopyIfExist(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, _deviceFamily.LinkFileName)).ToList();
        }

        internal System.Threading.Tasks.Task BuildLogicDescriptionAsync(IEnumerable<BaseVariableInfo> variableDescriptors, ProgramCode program, ContainersVer2Compiler compiler)
        {
            // Node building runs synchronously on the calling thread and only the file write moves
            // to a background task. A missing template therefore surfaces as an
            // InvalidOperationException from the returned task, not from this call.
            var descriptors = LogicDescriptionBuilder.BuildInputOutputNodes(
                _logicDescriptors,
                variableDescriptors,
                program,
                _deviceDescription,
                _uniqueParameterIdManager,
                compiler);

            var logicFileName = Path.Combine(
                JalmenexLogicFolderPath.JalmenexLogicBinPath,
                _deviceFamily.BaseDirectory,
                _deviceFamily.LogicFileName);
            return System.Threading.Tasks.TaskEx.Run(() =>
            {
                try
                {
                    _descriptionItemRepository.StoreToFileWithFileCopyCreating(descriptors, logicFileName);
                }
                catch (FileTemplateNotCreatedException)
                {
                    throw new InvalidOperationException(Resources.LogicFileTemplateNotCreated);
                }
            });
        }

        internal ContainersVer2ProgramBuilder BuildLinkBetweenLogicInputsOutputs()
        {
            var logicContainerName = _logicDescriptors.GetContainerName();
            // Both CONTAINERS and LINKS must exist in the link file, and the first of each is
            // used. The logic container is registered under the fixed name "logic" before inputs
            // and outputs are linked, which is the same name the facade uses for its links.
            var containers = _linkDescriptors.GetNodes("CONTAINERS").FirstOrDefault() ?? throw new CompilerException();
            var links = _linkDescriptors.GetNodes("LINKS").FirstOrDefault() ?? throw new CompilerException();

            const string logicVariableName = "logic";
            containers.SetPropertyValue(logicVariableName, logicContainerName);

            LinkInputsWithLogic(logicVariableName, containers, links);
            LinkOutputsWithLogic(logicVariableName, containers, links);
            return this;
        }

        private void LinkInputsWithLogic(string logicVariableName, DescriptionItem containers, DescriptionItem links)
        {
            foreach (var variableDescriptor in _deviceDescription.InputDescriptions.GetContainerParameterPaths().Where(item => !string.IsNullOrEmpty(item.ContainerName)))
            {
                // Each parameter reloads its container's descriptor file, even when several
                // parameters share a container.
                var descriptionItems = _descriptionItemRepository.Load(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, _deviceFamily.BaseDirectory, _deviceFamily.GetContainerDescriptorFileName(variableDescriptor.ContainerName))).ToList();

                // Reuses the property that already points at this container or else adds one named
                // after it, so a container "DI" with no entry gets "DI_container" set to "DI".
                // SingleOrDefault throws if two properties already point at it.
                var containerElementName = containers.GetPropertyNamesByValue(variableDescriptor.ContainerName).SingleOrDefault() ?? variableDescriptor.ContainerName + "_container";
                containers.SetPropertyValue(containerElementName, variableDescriptor.ContainerName);

                // Logic nodes are matched by prefix, for example "DES_IN_15". The prefix must not
                // be followed by another digit, so parameter 15 does not match a descriptor that
                // starts "DES_IN_150". The first match wins.
                var descriptorNodeValue = string.Format("{0}{1}{2}", "DES_", "IN_", variableDescriptor.ParameterId);
                var logicNodeCatalogs = _logicDescriptors.GetNodes("NODE_KAT").GetItemWithChildren();
                var logicNodeIndex = logicNodeCatalogs.FindNodeWithValueIndex(item => MatchesDescriptorPrefix(item.GetPropertyValue("DESCRIPTOR"), descriptorNodeValue));

                // This lookup runs before the logic-node check, so a parameter missing from its
                // container descriptor throws a CompilerException even when no logic node matches.
                var descriptorNodeIndex = FindDiscreteNodeIndex(descriptionItems, variableDescriptor.ParameterId.ToString());
                if (logicNodeIndex >= 0)
                {
                    links.SetLinkValue(containerElementName, descriptorNodeIndex, logicVariableName, logicNodeIndex);
                }
                // Every input gets its PARAM link with index -1, whether or not a logic node was
                // found.
                links.SetLinkValue(containerElementName, descriptorNodeIndex, "PARAM", -1);
            }
        }

        private void LinkOutputsWithLogic(string logicVariableName, DescriptionItem containers, DescriptionItem links)
        {
            foreach (var variableDescriptor in _deviceDescription.OutputDescriptions.GetContainerParameterPaths().Where(item => !string.IsNullOrEmpty(item.ContainerName)))
            {
                var descriptionItems = _descriptionItemRepository.Load(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, _deviceFamily.BaseDirectory, _deviceFamily.GetContainerDescriptorFileName(variableDescriptor.ContainerName))).ToList();

                var containerElementName = containers.GetPropertyNamesByValue(variableDescriptor.ContainerName).SingleOrDefault() ?? variableDescriptor.ContainerName + "_container";
                containers.SetPropertyValue(containerElementName, variableDescriptor.ContainerName);

                var descriptorNodeValue = string.Format("{0}{1}{2}", "DES_", "OUT_", variableDescriptor.ParameterId);
                var logicNodeCatalogs = _logicDescriptors.GetNodes("NODE_KAT").GetItemWithChildren();
                var logicNodeIndex = logicNodeCatalogs.FindNodeWithValueIndex(item => MatchesDescriptorPrefix(item.GetPropertyValue("DESCRIPTOR"), descriptorNodeValue));
                // Outputs with no matching logic node are skipped entirely and get neither link.
                // For the rest, the direction is the reverse of inputs: the logic node is the
                // source.
                if (logicNodeIndex < 0)
                    continue;

                links.SetLinkValue(logicVariableName, logicNodeIndex, containerElementName, FindDiscreteNodeIndex(descriptionItems, variableDescriptor.ParameterId.ToString()));
                links.SetLinkValue(logicVariableName, logicNodeIndex, "PARAM", -1);
            }
        }

        /// <summary>
        /// Two-step lookup in the container descriptor file. It finds the DESCRIPTOR under
        /// DESCRIPTORS whose M0x0d equals the parameter id (ordinal), then returns the index of the
        /// NODE_KAT node whose DESCRIPTOR property equals that descriptor's OpeningAttributes,
        /// ignoring case. A missing DESCRIPTORS node or descriptor throws CompilerException.
        /// </summary>
        private static int FindDiscreteNodeIndex(IEnumerable<DescriptionItem> containerDescriptionItems, string parameterId)
        {
            var containerDescriptionItemsList = containerDescriptionItems.ToList();
            var descriptorNode = containerDescriptionItemsList.GetNodes("DESCRIPTORS").FirstOrDefault() ?? throw new CompilerException();
            var descriptor = descriptorNode.Children.GetNodes("DESCRIPTOR").FirstOrDefault(item => string.Equals(item.GetPropertyValue("M0x0d"), parameterId, StringComparison.Ordinal)) ?? throw new CompilerException();

            return containerDescriptionItemsList.GetNodes("NODE_KAT").GetItemWithChildren()
                .FindNodeWithValueIndex(item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptor.OpeningAttributes, StringComparison.InvariantCultureIgnoreCase));
        }

        private static bool MatchesDescriptorPrefix(string value, string prefix)
        {
            // With prefix "DES_IN_15", both "DES_IN_15" and "DES_IN_15_A" match. Null values never
            // match, and the comparison is case-sensitive.
            return value != null
                && value.StartsWith(prefix, StringComparison.Ordinal)
                && (value.Length == prefix.Length || !char.IsDigit(value[prefix.Length]));
        }

        public IEnumerable<DescriptionItem> GetLinkDescriptors()
        {
            return _linkDescriptors;
        }

        public IEnumerable<DescriptionItem> GetLogicDescriptors()
        {
            return _logicDescriptors;
        }

        public System.Threading.Tasks.Task SaveLogicContainerData(ICollection<byte> data)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The file is named after the logic container plus ".dat" and placed directly in
                // the bin path; File.Create replaces any existing file.
                using (var fileStream = File.Create(Path.Combine(
                    JalmenexLogicFolderPath.JalmenexLogicBinPath,
                    _logicDescriptors.GetContainerName() + ".dat")))
                {
                    fileStream.Write(data.ToArray(), 0, data.Count);
                }
            });
        }

        public System.Threading.Tasks.Task SaveLinkerDescriptionItems()
        {
            return System.Threading.Tasks.TaskEx.Run(() =>
            {
                try
                {
                    // Writes the link list as it stands now, so links are persisted only if
                    // BuildLinkBetweenLogicInputsOutputs and any facade linking ran first. A
                    // missing template becomes an InvalidOperationException with the link-file
                    // message on the returned task.
                    _descriptionItemRepository.StoreToFileWithFileCopyCreating(_linkDescriptors, Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinPath, _deviceFamily.LinkFileName));
                }
                catch (FileTemplateNotCreatedException)
                {
                    throw new InvalidOperationException(Resources.LinkFileTemplateNotCreated);
                }
            });
        }
    }
}
