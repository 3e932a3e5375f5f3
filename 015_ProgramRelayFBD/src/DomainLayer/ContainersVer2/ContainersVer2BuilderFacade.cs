/*
 * Collects variable-to-container links and one visual root while a program is compiled, then
 * applies them to the program builder's link descriptors and builds the visual root.
 * BuildLinkFromVariable resolves the variable at once but only queues the link.
 * BuildExternalComponentsAsync later writes every queued link into the single LINKS node, locating
 * each variable's logic node by its address. RAM reservation and Modbus file writing are passed
 * straight to the program's generator and to the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay.Interfaces;
using Jalmenex.ProgrammableRelayGeneral.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Фасад построителя связей и внешних ресурсов.
    /// </summary>
    public class ContainersVer2BuilderFacade : IContainersVer2BuilderFacade
    {
        private readonly ProgramCode _program;
        private readonly Device _device;
        private IVisualObject _visualRoot;
        /// <summary>
        /// Filled by BuildLinkFromVariable and consumed in insertion order by BuildLinks.
        /// </summary>
        private readonly List<(IRealVariable variable, string containerName, int nodeIndex)> _buildingLinks;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="program">Программный код текущей логики</param>
        /// <param name="device">Устройство (объект связи)</param>
        public ContainersVer2BuilderFacade(ProgramCode program, Device device)
        {
            _program = program;
            _device = device;
            _visualRoot = EmptyVisualObject.Instance;
            _buildingLinks = new List<(IRealVariable, string, int)>();
        }

        public void BuildLinkFromVariable(IVariableDescriptor variableDescriptor, string containerName, int nodeIndex)
        {
            // Negative node indices are rejected before the variable is looked up, so a bad call
            // leaves the queue unchanged.
            if (nodeIndex < 0)
                throw new InvalidOperationException();

            // A descriptor that does not resolve in the current program fails with a
            // CompilerException carrying the VariableNotFound message.
            var variable = variableDescriptor.GetVariable(_program) ?? throw new CompilerException(Resources.VariableNotFound, ClassError.Error);
            _buildingLinks.Add((variable, containerName, nodeIndex));
        }

        public System.Threading.Tasks.Task StoreResourceToDevice(ushort address, System.IO.Stream stream)
        {
            return _device.WriteFileByModbus(stream, address);
        }

        public void SetVisualRoot(IVisualObject visualObject)
        {
            // The root can be set only once and any later call throws. A first call with null
            // throws ArgumentNullException and leaves the placeholder in place.
            if (_visualRoot != EmptyVisualObject.Instance)
                throw new InvalidOperationException();
            _visualRoot = visualObject ?? throw new ArgumentNullException(nameof(visualObject));
        }

        public void ReserveRamMemoryBlock(int size)
        {
            _program.Generator.ReserveMemoryBlock(StorageType.Ram, size);
        }

        public Task BuildExternalComponentsAsync(Interfaces.IProgramBuilder programBuilder)
        {
            // Links are written synchronously, before the task starts, so a missing LINKS node or
            // a failing lookup throws from this call instead of faulting the returned task.
            // SingleOrDefault also throws if there is more than one LINKS node. Only the visual
            // build runs in the background, into Stream.Null.
            BuildLinks(programBuilder.GetLinkDescriptors().GetNodes("LINKS").SingleOrDefault(), programBuilder.GetLogicDescriptors().GetNodes("NODE_KAT"));
            return Task.Factory.StartNew(() => _visualRoot?.BuildToMemory(Stream.Null));
        }

        private void BuildLinks(DescriptionItem links, IEnumerable<DescriptionItem> logicNodeCatalogs)
        {
            if (links == null)
                throw new ArgumentNullException(nameof(links));

            var logicNodes = logicNodeCatalogs.ToList();
            foreach (var (variable, containerName, nodeIndex) in _buildingLinks)
            {
                links.SetLinkValue(GetLogicContainerVariableName(), FindNodeIndex(variable, logicNodes), containerName, nodeIndex);
            }
        }

        private static string GetLogicContainerVariableName()
        {
            return "logic";
        }

        private static int FindNodeIndex(IRealVariable variable, IEnumerable<DescriptionItem> logicNodeCatalogs)
        {
            // The address is formatted as four uppercase hex digits, so address 26 becomes
            // "0x001A". It is compared ordinally with each node's VALUE attribute.
            var address = "0x" + variable.Address.ToString("X4");
            return logicNodeCatalogs.GetItemWithChildren().FindNodeWithValueIndex(item => string.Equals(item.GetPropertyAttribute("VALUE"), address, StringComparison.Ordinal));
        }
    }
}
