using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.History;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		/// <summary>
		/// A block put on the scheme gets its number among the blocks of its kind and is
		/// initialized; after any node put on the scheme the program has to be built again.
		/// </summary>
		public async Task HandleNodeInsertedEvent(INNode node, IInitializeElementService initializeElementService)
		{
			if (node is Element element)
			{
				(element as ElementBlock)?.AddIdentificatorToCollection();
				await Task.WhenAll(initializeElementService.InitializeDeserializedElement(element).ToList());
			}

			SetNeedUpdateProgram();
		}

		public Task ReplaceStFunctionElement(StFunctionElement oldElement, StFunctionElement newElement,
			IInitializeElementService initializeElementService)
		{
			return ReplaceElement(oldElement, newElement, initializeElementService);
		}

		public Task ReplaceStFunctionBlockElement(StFunctionBlockElement oldElement, StFunctionBlockElement newElement,
			IInitializeElementService initializeElementService)
		{
			return ReplaceElement(oldElement, newElement, initializeElementService);
		}

		/// <summary>
		/// Puts the new block in the place of the old one: the links of the old block's ports go to
		/// the new block's ports of the same name, and links to ports that the new block lacks are
		/// dropped; one Undo puts the old block back with its links.
		/// </summary>
		protected async Task ReplaceElement(Element oldElement, Element newElement,
			IInitializeElementService initializeElementService)
		{
			var links = oldElement.PortConnections
				.SelectMany(port => port.GetConnectedPort().Select(other => (port.Name, other)))
				.ToList();
			var layer = ActiveLayer;
			var history = (HistoryManager)GetServiceOfType(typeof(HistoryManager));
			history?.StartTransaction(new GroupAction("Replace element", this));

			EventSinkService.Pause();
			try
			{
				foreach (var connector in oldElement.GetConnectors().ToList())
				{
					history?.Record(new RemovedCommand(connector, layer));
					layer.RemoveChild(connector);
				}

				history?.Record(new RemovedCommand(oldElement, layer));
				layer.RemoveChild(oldElement);
				newElement.Location = oldElement.Location;
				layer.AddChild(newElement);
				history?.Record(new InsertedCommand(newElement, layer));

				foreach (var (name, other) in links)
				{
					var connector = newElement.PortConnections.FirstOrDefault(port => port.Name == name)?.Connect(other);
					if (connector != null)
						history?.Record(new InsertedCommand(connector, layer));
				}
			}
			finally
			{
				EventSinkService.Resume();
				history?.Commit();
			}

			await HandleNodeInsertedEvent(newElement, initializeElementService);
		}
	}
}
