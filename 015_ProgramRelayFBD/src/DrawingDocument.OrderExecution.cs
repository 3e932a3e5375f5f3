using System.Linq;
using Jalmenex.General.Interfaces;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		/// <summary>
		/// Name of the layer that shows the order in which the blocks run.
		/// </summary>
		private const string OrderExecutionLayerName = "OrderExecution";

		/// <summary>
		/// The layer of the execution order of the document, or null while it is not shown.
		/// </summary>
		public static NLayer GetLayerOrderExecution(IDocument document)
		{
			return (document as NDrawingDocument)?.Layers.FirstOrDefault(layer => layer.Name == OrderExecutionLayerName);
		}

		/// <summary>
		/// Shows the number of each block of the group in the order the blocks run, on a layer above
		/// the scheme; a layer shown before goes.
		/// </summary>
		public NLayer ShowOrderExecution(GroupOrder groupOrder)
		{
			HideOrderExecution(GetLayerOrderExecution(this));
			var layer = new NLayer { Name = OrderExecutionLayerName };
			AddChild(layer);
			var ordered = ActiveLayer.Nodes.OfType<IOrderSorting>()
				.Where(item => item.OrderGroup == groupOrder)
				.OrderBy(item => item.Order)
				.ToList();
			for (var i = 0; i < ordered.Count; i++)
			{
				layer.AddChild(ordered[i].CreateOrderShapes(i + 1));
			}
			SmartRefreshAllViews();
			return layer;
		}

		/// <summary>
		/// Removes the layer of the execution order; nothing happens without one.
		/// </summary>
		public void HideOrderExecution(NLayer layer)
		{
			if (layer == null)
				return;
			RemoveChild(layer);
			SmartRefreshAllViews();
		}
	}
}
