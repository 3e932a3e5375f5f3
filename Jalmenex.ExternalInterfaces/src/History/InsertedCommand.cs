using System;
using Nevron.Diagram;
using Nevron.Dom;

namespace Jalmenex.ExternalInterfaces.History
{
    /// <summary>
    /// A node that was put into a layer: undoing takes it out, doing again puts it back.
    /// </summary>
    public class InsertedCommand : IHistoryCommand
    {
        protected readonly INNode node;
        protected readonly NLayer layer;

        public InsertedCommand(INNode node, NLayer layer)
        {
            this.node = node ?? throw new ArgumentNullException(nameof(node));
            this.layer = layer ?? throw new ArgumentNullException(nameof(layer));
        }

        public virtual bool Execute()
        {
            return layer.IndexOfChild(node) >= 0 || layer.AddChild(node);
        }

        public virtual bool UnExecute()
        {
            return layer.IndexOfChild(node) < 0 || layer.RemoveChild(node);
        }
    }
}
