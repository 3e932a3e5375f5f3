/*
 * Strips variables from the RS-485 devices of a project document, keeping only those whose unique
 * id matches a network or remote variable in the document's variable list. Visit returns at once
 * for any document that is not a project document, so other documents, such as macros, are left
 * unchanged.
 */
using System;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class RemovePhantomVariablesInDocumentVisitor : IDocumentStoreModelVisitor
    {
        public void Visit(BaseDocumentStoreModel documentStoreModel)
        {
            if (documentStoreModel is not ProjectDocumentStoreModel projectDocumentStoreModel)
            {
                return;
            }

            RemovePhantomRs485Variables(projectDocumentStoreModel);
        }

        private static void RemovePhantomRs485Variables(ProjectDocumentStoreModel projectDocumentStoreModel)
        {
            // Gathers the ids of network and remote variables, mapping every other variable kind,
            // or one with no VariableModel, to null and then dropping it. The query is deferred,
            // so it runs only when Contains evaluates it below.
            var networkAndRemoteVariablesUniqueIds = projectDocumentStoreModel.DocumentModel.Variables
                .Select(v => v switch
                {
                    NetworkVariableStoreModel networkVariable => networkVariable.VariableModel?.UniqueId,
                    RemoteVariableStoreModel remoteVariable => remoteVariable.VariableModel?.UniqueId,
                    _ => null
                })
                .Where(id => id.HasValue)
                .Select(id => id.Value);

            // Devices come only from Rs485InterfaceStoreModel entries among the project settings.
            var devices = projectDocumentStoreModel.ProjectSettingModels.OfType<Rs485InterfaceStoreModel>()
                .SelectMany(interfaceModel => interfaceModel.DeviceModels);
            foreach (var device in devices)
            {
                // A device variable stays only if its UniqueId is among the collected ids, so a
                // document with no network or remote variables leaves every device's variable list
                // empty.
                device.VariableModels.RemoveAll(variable => !networkAndRemoteVariablesUniqueIds.Contains(variable.UniqueId));
            }
        }
    }
}
