/*
 * Shows each error message in a modal message box with only an OK button and an exclamation image,
 * titled with the current brand's application title and owned by the window given at construction.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Behaviors
{
	internal sealed class DefaultErrorStreamOut : IMessageStreamOut
	{
		private readonly IWin32Window _owner;

		public DefaultErrorStreamOut(IWin32Window owner)
		{
			_owner = owner;
		}

		public bool IsPrompt
		{
			get { return true; }
		}

		public void WriteMessage(string message)
		{
			MessageBoxEx.Show(_owner, message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
		}
	}
}
