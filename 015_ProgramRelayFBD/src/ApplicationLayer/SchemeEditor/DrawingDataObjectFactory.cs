/*
 * Builds a DrawingDataObject from the selected non-connector nodes, connectors internal to them,
 * their distinct variable descriptors and the macro templates they use.
 */
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	public sealed class DrawingDataObjectFactory : BaseDrawingDataObjectFactory
	{
		public override DrawingDataObject Create(NSelection selection, NDrawingDocument document, IMacroTemplateRepository macroTemplateRepo)
		{
			// Routable connectors are removed from the selection, and the connectors
			// GetInternalConnectors finds for the kept nodes are added back.
			var nodes = new NNodeList(selection.Nodes.Filter(new NNotFilter(new NInstanceOfTypeFilter(typeof (NRoutableConnector)))));
			nodes.AddRange(nodes.GetInternalConnectors());
			// ToList runs the template loads and the recursive-macro check right here.
			var macroTemplates = GetMacroTemplates(selection, macroTemplateRepo).ToList();

			var variableInfos = nodes.OfType<Jalmenex.ProgrammableRelay.IVariableDescriptorContainer>().SelectMany(item => item.GetVariableDescriptors()).Distinct();
			return new DrawingDataObject(document, nodes, variableInfos, macroTemplates);
		}
	}
}
