/*
 * Rebuilds the input and output blocks of a project scheme when the target device changes,
 * comparing the new device description with the one it replaces. If the pins differ, it records a
 * commit event whose delegate edits the active layer. That delegate keeps the blocks that still
 * match, removes stale ones, and saves their connections in a restore map. It then creates new
 * blocks for module pins, moves replaced blocks into place with their properties and wiring, syncs
 * the device's own pins, and evens out sizes and fonts. The restore map is instance state, filled
 * while blocks are resolved and read when they are replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Elements.DynamicElements;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.DomainLayer
{

    public class InputOutputRule : IChangeTargetPlatformRule, IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly DrawingDocument _project;
        private readonly DeviceDescription _oldDescription;
        /// <summary>
        /// Maps each removed dynamic block to its saved connections: connector, the shape at the
        /// far end and the id of the port it used there.
        /// </summary>
        private readonly Dictionary<Element, IEnumerable<(NRoutableConnector routableConnector, NShape shape, Guid guid)>>
            _restoreDictionary;
        private readonly Lazy<IExtendedInputOutputDeviceFactory> _extendedFactory;
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;


        public InputOutputRule(
            DrawingDocument project,
            DeviceDescription oldDescription,
            Lazy<IExtendedInputOutputDeviceFactory> factory,
            IExecuteChangeTargetPlatformRuleProcessor? processor = default)
        {
            _extendedFactory = factory;
            _processor = processor;
            _project = project;
            _oldDescription = oldDescription;
            _restoreDictionary = new Dictionary<Element, IEnumerable<(NRoutableConnector routableConnector, NShape shape, Guid guid)>>();
        }

        #region IChangeTargetPlatformRule Members

        public void Run(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {
            Execute(deviceDescription, eventDispatcher);
        }

        #endregion

        #region IExecuteChangeTargetPlatformRuleProcessor Members

        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            Execute(
                command.DeviceDescription,
                command.EventDispatcher);
        }

        #endregion

        #region Private methods
        private void Execute(
            DeviceDescription deviceDescription,
            IEventDispatcher eventDispatcher)
        {

            // An unchanged set of pins records no event at all, so the scheme is left untouched.
            if (!InOutDescriptionsChanged(deviceDescription, _oldDescription))
            {
                return;
            }
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(delegate
            {
                // All scheme edits run inside the project's RunUnrecordedAction.
                _project.RunUnrecordedAction(() =>
                {
                    // Resolving first removes stale blocks and fills the restore map. The returned
                    // list holds only descriptions that still need a block of a module; the device's
                    // own pins have theirs from the device's factory.
                    var newInputs = ResolveInputOutput<InputDynamicElement>(deviceDescription.InputDescriptions,
                        _project, _oldDescription.InputDescriptions).Where(item => item.ModuleName != null).ToList();
                    var newOutputs = ResolveInputOutput<OutputDynamicElement>(deviceDescription.OutputDescriptions,
                        _project, _oldDescription.OutputDescriptions).Where(item => item.ModuleName != null).ToList();
                    // New descriptions are split by title: those matching a removed block are
                    // restored in its place, and the rest are added as fresh blocks.
                    List<string> restoreDictionaryTitles = _restoreDictionary.Keys.Select(k => k.Title).ToList();
                    var newInputsResotring = newInputs.Where(i => restoreDictionaryTitles.Contains(i.Title)).ToList();
                    var newOutputsResotring = newOutputs.Where(i => restoreDictionaryTitles.Contains(i.Title)).ToList();
                    // The restoring blocks must exist before ReplaceElement runs, because
                    // ReplaceElement looks up the new block by the old block's title and type.
                    CreateNewInputsOutputs(newInputsResotring, newOutputsResotring, _project, _extendedFactory.Value);
                    foreach (var element in _restoreDictionary.Keys)
                    {
                        ReplaceElement(_project, element);
                    }

                    var newInputsAdding = newInputs.Where(i => !restoreDictionaryTitles.Contains(i.Title)).ToList();
                    var newOutputsAdding = newOutputs.Where(i => !restoreDictionaryTitles.Contains(i.Title)).ToList();
                    CreateNewInputsOutputs(newInputsAdding, newOutputsAdding, _project, _extendedFactory.Value);
                    // The device's own inputs and outputs, which no module serves, leave with the
                    // pins that the new device has not.
                    var pins = deviceDescription.InputDescriptions.Concat(deviceDescription.OutputDescriptions).Select(item => item.Title).ToList();
                    // The type test is exact, so only these four pin element types match, not
                    // types derived from them. The list is taken first so the layer is not changed
                    // while it is being enumerated.
                    foreach (var element in _project.ActiveLayer.Nodes.OfType<Element>().Where(item => new[] { typeof(ElementInput), typeof(ElementInputAnalogue), typeof(ElementOutput), typeof(ElementOutputAnalogue) }.Contains(item.GetType()) && !pins.Contains(item.Title)).ToList())
                    {
                        RemoveElement(_project, element);
                    }
                    // The device's own pins without a block get theirs as a new project of the device
                    // places them: the device's factory places all, and the ones the scheme holds leave.
                    var nodes = _project.ActiveLayer.Nodes.OfType<Element>().ToList();
                    new InputOutputDefaultFactory(deviceDescription).CreateInputsOutputs(_project);
                    // Except against the snapshot leaves only the nodes the factory just added.
                    // For example, if an input element titled I1 already exists, the factory's new
                    // I1 is removed and the existing one keeps its wiring.
                    foreach (var element in _project.ActiveLayer.Nodes.OfType<Element>().Except(nodes).Where(item => nodes.Any(node => node.Title == item.Title && (node is BaseElementInput || node is BaseElementOutput))).ToList())
                    {
                        RemoveElement(_project, element);
                    }
                    CorrectVisual(_project);
                });
            }));
        }

        /// <summary>
        /// Compares pin counts first, then compares the pins in pairs after sorting both sides by
        /// variable index. Example: 4 old inputs against 6 new gives true at once. With equal
        /// counts, one pin renamed or moved to another index also gives true.
        /// </summary>
        private static bool InOutDescriptionsChanged(DeviceDescription deviceDescription,
            DeviceDescription oldDescription)
        {
            if (deviceDescription.InputDescriptions.Count != oldDescription.InputDescriptions.Count)
            {
                return true;
            }

            if (deviceDescription.OutputDescriptions.Count != oldDescription.OutputDescriptions.Count)
            {
                return true;
            }

            var inputs = deviceDescription.InputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            var oldInputs = oldDescription.InputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            for (int i = 0; i < deviceDescription.InputDescriptions.Count; i++)
            {
                if (!PinHasSameTypeAndIndex(inputs[i], oldInputs[i]))
                {
                    return true;
                }
            }

            var outputs = deviceDescription.OutputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            var oldOutputs = oldDescription.OutputDescriptions.OrderBy(item => item.VariableIndex).ToArray();
            for (int i = 0; i < deviceDescription.OutputDescriptions.Count; i++)
            {
                if (!PinHasSameTypeAndIndex(outputs[i], oldOutputs[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Title and container name are compared ignoring case, while module name and company are
        /// not compared here, unlike IsReplaceable.
        /// </summary>
        private static bool PinHasSameTypeAndIndex(InOutDescription source, InOutDescription comparer) =>
            string.Equals(source.Title, comparer.Title, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(source.ContainerName, comparer.ContainerName, StringComparison.OrdinalIgnoreCase) &&
            source.RealVariableType
                .Equals(
                    comparer.RealVariableType) &&
            source.PinType
                .Equals(
                    comparer.PinType) &&
            source
                .VariableIndex
                .Equals(
                    comparer.VariableIndex);

        /// <summary>
        /// Returns the new descriptions that have no kept block. The device's own pins are among
        /// them, which is why the caller filters on ModuleName.
        /// </summary>
        private IEnumerable<InOutDescription> ResolveInputOutput<T>(
            IEnumerable<InOutDescription> descriptions,
            NDrawingDocument project,
            IEnumerable<InOutDescription> oldDescriptions)
            where T : Element, IDynamicElement
        {
            var restList = descriptions.ToList();
            var oldList = oldDescriptions.ToList();
            foreach (T dynamicElement in project.ActiveLayer.Nodes.OfType<T>())
            {
                try
                {
                    var replacement = GetReplacementDescription(
                        oldList,
                        dynamicElement.Title,
                        restList);
                    // A block whose matching description keeps the same index stays as it is. Its
                    // description is taken out of the list, so no second block is created for it.
                    if (replacement.VariableIndex == dynamicElement.Index)
                    {
                        restList.Remove(replacement);
                        continue;
                    }

                    // A block that moved to another index has its connections saved and is
                    // removed. Its description stays in the list, so a new block is created for it
                    // and then replaced into the old block's place.
                    var portConnection = dynamicElement.Ports.Nodes.OfType<PortConnection>().Single();
                    _restoreDictionary.Add(dynamicElement, portConnection.GetConnectionData().ToList());
                    RemoveElement(project, dynamicElement);
                }
                catch (InvalidOperationException)
                {
                    RemoveElement(project, dynamicElement);
                }
            }

            return restList;
        }

        private static InOutDescription GetReplacementDescription(
            IEnumerable<InOutDescription> descriptors,
            string ioTitle,
            IEnumerable<InOutDescription> newDescriptors)
        {
            // Title matching here is ordinal and case-sensitive, unlike PinHasSameTypeAndIndex;
            // the variable index is not compared, so a pin keeps its identity across an index
            // change.
            var description = descriptors.Single(d => string.Equals(d.Title,
                ioTitle, StringComparison.Ordinal));
            return newDescriptors.Single(n => IsReplaceable(description, n));
        }

        private static bool IsReplaceable(
            InOutDescription source,
            InOutDescription replacement) =>
            string.Equals(source.Title, replacement.Title) &&
            string.Equals(source.ModuleName, replacement.ModuleName) &&
            string.Equals(source.Company, replacement.Company) &&
            string.Equals(source.ContainerName, replacement.ContainerName) &&
            source.RealVariableType
                .Equals(
                    replacement.RealVariableType) &&
            source.PinType
                .Equals(
                    replacement.PinType);

        private static void RemoveElement(
            NDrawingDocument document,
            Element removingElement)
        {
            // Connectors are removed before the element so that no connector is left attached to a
            // removed shape.
            foreach (var connector in removingElement.GetConnectors())
            {
                document.ActiveLayer.RemoveChild(connector);
            }

            document.ActiveLayer.RemoveChild(removingElement);
        }

        private static void CreateNewInputsOutputs(
            IList<InOutDescription> newInputs,
            IList<InOutDescription> newOutputs,
            NDrawingDocument project,
            IExtendedInputOutputDeviceFactory extendedFactory)
        {
            // When both lists are empty the factory is not called at all.
            if (!newInputs.Any() && !newOutputs.Any())
            {
                return;
            }

            extendedFactory.AddNewInputsOutputs(
                project,
                newInputs,
                newOutputs);
        }

        private void ReplaceElement(
            NDrawingDocument project,
            Element element)
        {
            // Finds the one other element with the same title and exact type. It throws if none or
            // several exist, which is why the new blocks are created first.
            var newElement = project
                .ActiveLayer.Nodes
                .OfType<Element>().Single(n => n.Title == element.Title && n != element && element.GetType() == n.GetType());
            newElement.Location = element.Location;
            // Properties are copied only when the old block's properties support ICopyable;
            // otherwise the new block keeps its defaults.
            var copyable = element.GetProperties() as ICopyable;
            copyable?.CopyTo(newElement.GetProperties());
            var newPort = newElement.Ports.Nodes.OfType<PortConnection>().Single();
            foreach (var data in _restoreDictionary[element])
            {
                RestoreConnection(project, data, newPort);
            }
        }

        private void RestoreConnection(
            NDrawingDocument project,
            (NRoutableConnector routableConnector, NShape shape, Guid otherPortGuid) data,
            PortConnection newPort)
        {
            // The far-end shape is gone from the layer. The link is rebuilt only if that shape was
            // a removed output block, and then it goes to the new output with the same title. So a
            // link from a replaced input to a replaced output is rebuilt once, while handling the
            // input, and is not rebuilt again from the output side.
            if (!project.ActiveLayer.Nodes.Contains(data.shape))
            {
                if (!_restoreDictionary.Keys.Contains(data.shape)
                    || !(data.shape is OutputDynamicElement output))
                {
                    return;
                }

                var newPortConnection = GetNewConnectingPortFromOutput(project, output);
                var newConnectionRes =
                    data.routableConnector.RecreateConnection(newPort, newPortConnection);
                project.ActiveLayer.AddChild(newConnectionRes);
                newConnectionRes.ConnectTo(
                    newPort,
                    newPortConnection);
                return;
            }

            // The far end still exists, so the connector is recreated to the same port, found by
            // its saved unique id.
            var connectingPort = data.shape.Ports.Nodes.OfType<PortConnection>().First(n => n.UniqueId.Equals(data.otherPortGuid));
            var newConnection = data.routableConnector.RecreateConnection(newPort, connectingPort);
            project.ActiveLayer.AddChild(newConnection);
            newConnection.ConnectTo(newPort, connectingPort);
        }

        private static PortConnection GetNewConnectingPortFromOutput(NDrawingDocument project, Element oldOutput)
        {
            var output = project.ActiveLayer.Nodes.OfType<OutputDynamicElement>().Single(output => output.Title == oldOutput.Title);
            return output.Ports.Nodes.OfType<PortConnection>().Single();
        }
        private static void CorrectVisual(NDrawingDocument project)
        {
            // Resizes the drawing to its content, then gives every text primitive of the input and
            // output blocks one common font size taken from those same blocks.
            project.SizeToContent(new Nevron.GraphicsCore.NSizeF(40, 100), new NMargins(0.0f));
            var elements = project.ActiveLayer.Nodes.Where(node => node is InputDynamicElement || node is OutputDynamicElement).OfType<Element>().ToArray();
            elements.SelectMany(item => item.Primitives.Nodes.OfType<NTextPrimitive>()).ChangeFontSize(elements.GetCommonFontSize());
        }

        #endregion

    }
}
