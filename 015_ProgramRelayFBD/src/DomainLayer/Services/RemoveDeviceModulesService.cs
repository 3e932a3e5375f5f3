/*
 * Removes the input and output elements of device modules from a Nevron drawing document. Each
 * module's input and output identifiers are looked up on the active layer. The connectors of the
 * matching elements are gathered, then removed inside an unrecorded action before the elements
 * themselves. The elements are batch-deleted, and the document is resized to its content only if
 * that delete succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services
{
    public class RemoveDeviceModulesService : IRemoveDeviceModulesService
    {
        private readonly DrawingDocument _project;

        public RemoveDeviceModulesService(DrawingDocument document)
        {
            _project = document ?? throw new ArgumentNullException(nameof(document));
        }

        public void RemoveDeviceModulesFromDocument(
            IEnumerable<IDeviceModuleModelInfo> deviceModules)
        {
            foreach (var device in deviceModules)
            {
                RemoveDeviceModule(device);
            }
        }

        private void RemoveDeviceModule(IDeviceModuleModelInfo deviceModule)
        {
            var ioIds = deviceModule.InputIdentificators.Concat(deviceModule.OutputIdentificators).ToList();

            var nodesToRemove = new NNodeList();
            var connectorsToRemove = new List<NRoutableConnector>();

            // Identifiers that resolve to nothing, or to something other than an Element, are
            // dropped by OfType and simply skipped.
            foreach (var element in ioIds
                         .Select(id => _project.ActiveLayer.GetChildFromUniqueId(id))
                         .OfType<Element>())
            {
                if (element.IsPortConnectedAtLeastOne())
                    connectorsToRemove.AddRange(element.GetConnectors());

                nodesToRemove.Add(element);
            }

            // Connectors are removed before the nodes they attach to, so none is left on the layer
            // after its end element is gone.
            _project.RunUnrecordedAction(() =>
            {
                RemoveInOutputConnectors(connectorsToRemove);
                RemoveInOutputs(nodesToRemove);
            });
        }

        private void RemoveInOutputConnectors(IEnumerable<NRoutableConnector> connectors)
        {
            foreach (var connector in connectors)
            {
                _project.ActiveLayer.RemoveChild(connector);
            }
        }

        private void RemoveInOutputs(NNodeList nodesToRemove)
        {
            var action = new NBatchAction(_project, nodesToRemove);

            // Protection is cleared to no abilities first, so locked elements do not stop the
            // batch delete below.
            action.ChangeProtection(new NAbilities(0), false);

            var deleteAction = new NBatchDelete(_project, new NNodeList(nodesToRemove));

            // If the delete is refused or fails, the method returns early and the document keeps
            // its current size.
            if (!deleteAction.CanDelete(false)
                || !deleteAction.Delete(false).Succeeded)
                return;

            _project.SizeToContent(new NSizeF(20, 100), new NMargins(0));
        }
    }
}
