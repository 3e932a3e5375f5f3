/*
 * Imports macros into the component library, reporting through the given progress and message
 * presenters.
 */
namespace ProgramRelayFBD.ApplicationLayer.ComponentLibrary
{
	using Jalmenex.ExternalInterfaces;
	using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
	using ProgramRelayFBD.Macroes;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IImportMacrosToComponentLibraryService
	{
		/// <summary>
		/// When the caller omits overwriteModifiedMacro, it defaults to true.
		/// </summary>
		Task<IEnumerable<Macro>> Import(IEnumerable<Macro> macros, IProgressPresenter progressPresenter, IShowingMessage showingMessage, bool overwriteModifiedMacro = true);
	}
}
