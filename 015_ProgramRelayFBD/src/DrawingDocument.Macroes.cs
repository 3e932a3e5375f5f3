using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		/// <summary>
		/// Puts a copy of the macro block chosen in the library in the place of the block.
		/// </summary>
		public Task ReplaceMacroElement(ElementMacro oldElement, ElementMacro selectedElement,
			IInitializeElementService initializeElementService)
		{
			var newElement = (ElementMacro)selectedElement.CloneWithNewUniqueId(new Dictionary<Guid, Guid>());
			return ReplaceElement(oldElement, newElement, initializeElementService);
		}
	}
}
