/*
 * Undoable history commands that attach a diagram connector to two ports or detach it. The ports
 * come from the connector's plugs when the command is built, so Execute and UnExecute can switch
 * the link on and off any number of times. The disconnect variant only swaps the two directions.
 */
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Drawing;
using Jalmenex.ExternalInterfaces.History;

namespace ProgramRelayFBD.CommandAction
{
    internal class ConnectAction : IHistoryCommand
    {
        private NRoutableConnector connector;
        private NPort startPort;
        private NPort endPort;
        
        public ConnectAction(NRoutableConnector connector)
        {
            this.connector = connector;
            // The ports captured here, at construction, are the only targets Execute reconnects
            // to, so the links the connector has now are what redo restores.
            this.startPort = connector.StartPlug.InwardPort;
            this.endPort = connector.EndPlug.InwardPort;
        }

        public virtual bool Execute()
        {
            connector.Tag = null;
            connector.StartPlug.Connect(startPort);
            connector.EndPlug.Connect(endPort);
            return true;
        }

        public virtual bool UnExecute()
        {
            connector.StartPlug.Disconnect();
            connector.EndPlug.Disconnect();
            return true;
        }
    }

    internal sealed class DisconnectAction : ConnectAction
    {
        public DisconnectAction(NRoutableConnector connector) : base(connector)
        {}

        public override bool Execute()
        {
            return base.UnExecute();
        }

        public override bool UnExecute()
        {
            return base.Execute();
        }
    }
}
