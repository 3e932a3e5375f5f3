using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    /// <summary>
    /// Picks the selected nodes that may go into a macro made from the selection.
    /// </summary>
    public sealed class GetInsertableNodesService
    {
        /// <summary>
        /// Inputs, outputs, network readings, connectors, FB readings and ST functions stay out,
        /// and so do blocks of types the macro may not hold and variables with service
        /// descriptors. An FB reading comes back when the block it reads is selected; all FB
        /// readings of the document are looked at, not only the selected ones.
        /// </summary>
        public NNodeList GetByTypes(IEnumerable<string> elementBlockTypeNames, IEnumerable<INNode> nodes, NDrawingDocument document)
        {
            var typeNames = new HashSet<string>(elementBlockTypeNames);
            var selected = nodes.ToList();
            var result = selected.Where(IsPastingToMacro)
                .Where(node => !(node is ElementBlock block) || typeNames.Contains(block.GetType().FullName))
                .Where(node => !(node is ElementVariable variable) || !variable.GetVariableDescriptors().Any(item => item is ServiceVariableInfo))
                .ToList();

            foreach (var fb in document.ActiveLayer.Nodes.OfType<ElementLoadFB>())
            {
                if (!(fb.Property is ElementLoadFB.PropertyElementLoadFB savedFbProperty))
                    throw new InvalidOperationException(nameof(ElementLoadFB.PropertyElementLoadFB));

                var savedElement = savedFbProperty.ReferenceToElement;
                if (savedElement != null && selected.Contains(savedElement))
                    result.Add(fb);
            }

            return new NNodeList(result);
        }

        private static bool IsPastingToMacro(INNode node)
        {
            return !(node is ElementNetReading) &&
                   !(node is BaseElementInput) &&
                   !(node is BaseElementOutput) &&
                   !(node is NRoutableConnector) &&
                   !(node is ElementLoadFB) &&
                   !(node is StFunctionElement);
        }
    }
}
