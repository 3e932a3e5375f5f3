using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	/// <summary>
	/// Спецификация для проверки документа на наличие Pid-регулятора
	/// </summary>
	public class DocumentWithPidRegSpecification : ISpecification<DrawingDocument>
	{
		public bool IsSatisfied(DrawingDocument entity)
		{
			var nodes = entity.ActiveLayer.Nodes;

			// Only nodes on the active layer are checked, so a PID block placed on another layer
			// is not found.
			return nodes.OfType<PidRegElement>().Any();
		}
	}
}
