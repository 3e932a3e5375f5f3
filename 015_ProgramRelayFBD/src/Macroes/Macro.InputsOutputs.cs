using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro
	{
		/// <summary>
		/// Numbers the inputs and the outputs of the macro by their places on the scheme, top to
		/// bottom, so the pins of the macro block follow the same order.
		/// </summary>
		public void SynchronizeInputOutput()
		{
			var plugs = ActiveLayer.Nodes.OfType<IReorderablePlug>().ToList();
			NumberByPosition(plugs.Where(item => item is ElementInput));
			NumberByPosition(plugs.Where(item => !(item is ElementInput)));
		}

		private static void NumberByPosition(IEnumerable<IReorderablePlug> plugs)
		{
			var index = 0;
			foreach (var plug in plugs.OrderBy(item => item.Bounds.Y).ThenBy(item => item.Bounds.X).ToList())
			{
				plug.SetIndexByPosition(index++);
			}
		}
	}
}
