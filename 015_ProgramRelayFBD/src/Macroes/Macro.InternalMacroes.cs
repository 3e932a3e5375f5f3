using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro
	{
		/// <summary>
		/// Macros that the macro holds, at any depth, each once, the inner ones before those that
		/// hold them. A macro that holds itself throws RecursionInfiniteException.
		/// </summary>
		public IEnumerable<Macro> GetInternalMacroes()
		{
			var result = new List<Macro>();
			CollectInternalMacroes(this, new List<Macro> { this }, result);
			return result;
		}

		private static void CollectInternalMacroes(Macro macro, List<Macro> path, List<Macro> result)
		{
			foreach (var inner in macro.ActiveLayer.Nodes.OfType<ElementMacro>().Select(item => item.MacroDocument).OfType<Macro>())
			{
				if (path.Any(item => item.UniqueId == inner.UniqueId))
				{
					throw new RecursionInfiniteException(string.Join(" - ", path.Select(item => item.DocumentName)), path[0]);
				}

				path.Add(inner);
				CollectInternalMacroes(inner, path, result);
				path.RemoveAt(path.Count - 1);

				if (result.All(item => item.UniqueId != inner.UniqueId))
				{
					result.Add(inner);
				}
			}
		}
	}
}
