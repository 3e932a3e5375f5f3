/*
 * Asks for a macro name in a modal dialog. It returns the name on OK and null on any other result,
 * and disposes the form either way.
 */
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class EnterNewMacroNameService : IEnterNewMacroNameService
{
	public string Enter(IWin32Window owner)
	{
		using SaveMacroForm saveMacroForm = new SaveMacroForm();
		return saveMacroForm.ShowDialog(owner) == DialogResult.OK ? saveMacroForm.MacroName : null;
	}
}
