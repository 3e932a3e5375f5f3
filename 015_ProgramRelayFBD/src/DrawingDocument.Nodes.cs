using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		private Dictionary<string, SortedDictionary<int, Element>> _listTypesWithIdentificator;

		/// <summary>
		/// Kinds of blocks that the library offers the document, by the full name of their class,
		/// each with its blocks of the document by their number.
		/// </summary>
		public Dictionary<string, SortedDictionary<int, Element>> ListTypesWithIdentificator =>
			_listTypesWithIdentificator ??= new Dictionary<string, SortedDictionary<int, Element>>();

		/// <summary>
		/// Fills the lists of the given kinds with the numbered blocks of the active layer.
		/// </summary>
		public void FillingIdentificators(IEnumerable<string> types)
		{
			foreach (var type in types)
			{
				var blocks = new SortedDictionary<int, Element>();
				foreach (var block in ActiveLayer.Nodes.OfType<ElementBlock>().Where(item => item.GetType().FullName == type))
				{
					blocks[block.Identificator] = block;
				}

				ListTypesWithIdentificator[type] = blocks;
			}
		}

		/// <summary>
		/// Puts the block into the library under the title; the document learns the kind of the
		/// block.
		/// </summary>
		public static void AddElementToLibrary(NLibraryDocument library, Element element, string title, DrawingDocument drawing)
		{
			library.AddChild(new NMaster(element, NGraphicsUnit.Pixel, title, element.Descriptor));
			var type = element.GetType().FullName;
			if (drawing != null && !drawing.ListTypesWithIdentificator.ContainsKey(type))
			{
				drawing.ListTypesWithIdentificator[type] = new SortedDictionary<int, Element>();
			}
		}

		/// <summary>
		/// Removes the connectors of the given nodes from the active layer.
		/// </summary>
		public void DeleteConnectors(NNodeList nodes)
		{
			var connectors = nodes.OfType<Element>()
				.SelectMany(element => element.GetConnectors())
				.Concat(nodes.OfType<NRoutableConnector>())
				.Distinct()
				.ToList();
			foreach (var connector in connectors)
			{
				(connector.ParentNode as NDiagramElementComposite)?.RemoveChild(connector);
			}
		}

		/// <summary>
		/// Links the two ports with a connector of the factory on the active layer; the connector
		/// runs from the output port to the input port, whichever is given first.
		/// </summary>
		public NRoutableConnector Connect(PortConnection firstPort, PortConnection secondPort, IConnectorFactory factory)
		{
			var fromPort = firstPort.TypePort == PortType.Output ? firstPort : secondPort;
			var toPort = fromPort == firstPort ? secondPort : firstPort;
			var connector = factory.Create(new List<NPointF> { fromPort.Location, toPort.Location }, fromPort, toPort, false);
			ActiveLayer.AddChild(connector);
			return connector;
		}
	}
}
