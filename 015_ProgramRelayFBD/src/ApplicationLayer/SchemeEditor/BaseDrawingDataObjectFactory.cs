/*
 * Base for factories that turn a diagram selection into a DrawingDataObject. The shared helper
 * collects template streams for every macro the selection uses, including macros nested on their
 * active layers, with each id loaded once from the repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	public abstract class BaseDrawingDataObjectFactory
	{
		public abstract DrawingDataObject Create(NSelection selection, Nevron.Diagram.NDrawingDocument document, IMacroTemplateRepository macroTemplateRepo);

		protected static IEnumerable<TemplateStream> GetMacroTemplates(NSelection selection, IMacroTemplateRepository macroTemplateRepo)
		{
			var elementMacroes = selection.Nodes.OfType<ElementMacro>().ToList();

			// A recursive macro anywhere in the top-level selection aborts the operation, and the
			// message names the first one found.
			if (elementMacroes.Any(item => item.MacroDocument is RecursiveMacro))
			{
				var elementMacro = elementMacroes.First(item => item.MacroDocument is RecursiveMacro);
				throw new InvalidOperationException(string.Format(Resources.RecursiveMacroCopyRestricted, elementMacro));
			}

			// The query is lazy: repository loads and new MemoryStreams happen only when the
			// caller enumerates it, and again on every enumeration.
			var templates = GetMacroElementIds(elementMacroes)
				.Select(macroTemplateRepo.LoadByMacroUId)
				.Select(item => new TemplateStream(new MemoryStream(item.Stream), item.LastUpdatingId));

			return templates;
		}

		/// <summary>
		/// Recurses one nesting level at a time and stops at a level with no macros. Distinct drops
		/// ids seen more than once.
		/// </summary>
		private static IEnumerable<System.Guid> GetMacroElementIds(IEnumerable<ElementMacro> childElements)
		{
			var elementList = childElements.ToList();
			if (!elementList.Any())
			{
				return new System.Guid[0];
			}

			return elementList.Select(item => item.MacroDocument.UniqueId)
				.Concat(GetMacroElementIds(elementList.SelectMany(item => item.MacroDocument.GetActiveLayerNodes().OfType<ElementMacro>())))
				.Distinct();
		}
	}
}
