/*
 * Takes nodes off the document's active layer as one step of replacing logic with a macro. The
 * nodes' connectors are deleted first, then each node. Each removal is recorded in the history
 * when the document has a HistoryManager.
 */
using System;
using System.Linq;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    /// <summary>
    /// Takes the nodes that went into the new macro off the scheme, their connectors first.
    /// </summary>
    public sealed class RemoveNodesCommand : IReplaceLogicWithMacroCommand
    {
        private readonly NNodeList _nodes;

        public RemoveNodesCommand(NNodeList nodes)
        {
            _nodes = nodes ?? throw new ArgumentNullException(nameof(nodes));
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            progress.Reset(Resources.RemoveElementString, _nodes.Count);
            var history = document.GetHistoryService() as HistoryManager;
            document.DeleteConnectors(_nodes);
            // Only direct children of the active layer are removed. The list is taken before the
            // first removal. Skipped nodes leave progress below the count set by Reset.
            foreach (var node in _nodes.Cast<INNode>().Where(item => item.ParentNode == document.ActiveLayer).ToList())
            {
                history?.Record(new RemoveElementAction(node, document.ActiveLayer));
                document.ActiveLayer.RemoveChild(node);
                progress.Report(progress.Value + 1);
            }
        }
    }
}
