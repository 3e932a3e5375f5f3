using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Connects the pins of the new macro block to the ports outside the selection that the inputs
    /// and outputs of the macro stand for, with the kind of connector each had.
    /// </summary>
    public sealed class RestoreExternalConnectionsCommand : IReplaceLogicWithMacroCommand
    {
        private readonly Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection connectedPort)>> _connections;

        /// <param name="connections">The outside ports by the id of the macro input or output.</param>
        public RestoreExternalConnectionsCommand(Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection connectedPort)>> connections)
        {
            _connections = connections ?? throw new ArgumentNullException(nameof(connections));
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            progress.Reset(Resources.LinksRestoring, _connections.Count);
            var history = document.GetHistoryService() as HistoryManager;
            var pins = element.Ports.Nodes.OfType<PortConnection>().ToList();
            foreach (var connection in _connections)
            {
                var pin = pins.FirstOrDefault(item => item.UniqueIdElement == connection.Key)
                    ?? throw new InvalidOperationException();
                foreach (var (factory, connectedPort) in connection.Value)
                {
                    var connector = document.Connect(pin, connectedPort, factory);
                    history?.Record(new ConnectAction(connector));
                }
                progress.Report(progress.Value + 1);
            }
        }
    }
}
