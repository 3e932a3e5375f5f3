/*
 * Stands in for a library view with nothing behind it: each void member returns at once, the
 * dialog method answers DialogResult.None and the usage search yields no documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.ComponentLibrary
{
	public sealed class EmptyLibraryPresenter : ILibraryPresenter
	{
		public void UpdateStFunctionsTab()
		{
		}

		public DialogResult ShowFunctionUsedDialog()
		{
			return DialogResult.None;
		}

		public IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroUId)
		{
			// An empty result lets a removal check that lists using documents go on as if the
			// macro were unused anywhere.
			return Enumerable.Empty<NDrawingDocument>();
		}

		public void AddMacroInstance(Macro macro)
		{
		}

		public void ActivateMacroGroup()
		{
		}

		public void AddMacroToLibrary(Macro macro)
		{
		}

		public void RemoveMacroFromLibrary(NMaster macroMaster, NLibraryGroup macroGroup)
		{
		}

		public void RemoveMacroFromLibraryByUniqueId(Guid macroUId)
		{
		}
	}
}
