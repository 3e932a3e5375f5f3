/*
 * Builds a MacroBlocksDirector for a macro drawing. Its inputs and outputs come from the
 * MacroInput and MacroOutput nodes on the drawing's active layer, sorted by their index. Each name
 * comes from the node's property object, or from its Title when there is none. The data type comes
 * from the line type of the node's first port.
 */
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
	public sealed class ElementMacroDirectorFactory
	{
		public static ElementBaseDirector Create(NDrawingDocument macro)
		{
			return new MacroBlocksDirector(
				ElementBuilder.Instance,
				GetInputDescriptors(macro),
				GetOutputDescriptors(macro));
		}

		/// <summary>
		/// The sequence is lazy, so the nodes are read only when the director enumerates it.
		/// </summary>
		private static IEnumerable<InputDescription> GetInputDescriptors(NDrawingDocument macro)
		{
			return macro.ActiveLayer.Nodes
				.OfType<MacroInput>()
				.OrderBy(key => key.IndexInput)
				.Select((item) =>
				{
					var property = (MacroInput.PropertyMacroInput)item.Property;
					// Assumes each macro input node has a port at child index 0 that is a
					// PortConnection.
					var connection = (PortConnection)item.Ports.GetChildAt(0);
					// The third and fourth constructor arguments are always true and null for
					// macro inputs.
					return new InputDescription((property != null) ? property.NameInput : item.Title, connection.TypeLine.DataType, true, null);
				});
		}
		private static IEnumerable<OutputDescription> GetOutputDescriptors(NDrawingDocument macro)
		{
			return macro.ActiveLayer.Nodes
				.OfType<MacroOutput>()
				.OrderBy(key => key.IndexOutput)
				.Select((MacroOutput macroOutput) =>
				{
					var property = (MacroOutput.PropertyMacroOutput)macroOutput.Property;
					var connection = (PortConnection)macroOutput.Ports.GetChildAt(0);
					return new OutputDescription((property != null) ? property.NameOutput : macroOutput.Title,
						connection.TypeLine.DataType);
				});
		}
	}
}
