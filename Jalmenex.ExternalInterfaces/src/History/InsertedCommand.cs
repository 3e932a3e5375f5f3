using System;
using Nevron.Diagram;
using Nevron.Dom;

namespace Jalmenex.ExternalInterfaces.History
{
    /// <summary>
    /// A node that was put into a layer: undoing takes it out, doing again puts it back. A
    /// connector leaves the ports that it joined when it is taken out and joins them again.
    /// </summary>
    public class InsertedCommand : IHistoryCommand
    {
        protected readonly INNode node;
        protected readonly NLayer layer;
        private readonly NPort _startPort;
        private readonly NPort _endPort;

        public InsertedCommand(INNode node, NLayer layer)
        {
            this.node = node ?? throw new ArgumentNullException(nameof(node));
            this.layer = layer ?? throw new ArgumentNullException(nameof(layer));
            _startPort = (node as NRoutableConnector)?.StartPlug.InwardPort;
            _endPort = (node as NRoutableConnector)?.EndPlug.InwardPort;
        }

        public virtual bool Execute()
        {
            if (node is NRoutableConnector connector)
            {
                if (_startPort != null)
                    connector.StartPlug.Connect(_startPort);
                if (_endPort != null)
                    connector.EndPlug.Connect(_endPort);
            }
            return layer.IndexOfChild(node) >= 0 || layer.AddChild(node);
        }

        public virtual bool UnExecute()
        {
            if (node is NRoutableConnector connector)
            {
                connector.StartPlug.Disconnect();
                connector.EndPlug.Disconnect();
            }
            return layer.IndexOfChild(node) < 0 || layer.RemoveChild(node);
        }
    }

    /// <summary>
    /// A node that was taken out of a layer: undoing puts it back.
    /// </summary>
    public class RemovedCommand : InsertedCommand
    {
        public RemovedCommand(INNode node, NLayer layer) : base(node, layer)
        {
        }

        public override bool Execute() => base.UnExecute();

        public override bool UnExecute() => base.Execute();
    }
}
