/*
 * Declares two contracts: a view exposing its Form, a text setter, Close, and Invoke and
 * BeginInvoke calls shaped like Form's, and a starting window that raises load, action-change,
 * break and resume events.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
	public interface IHelloView
	{
		Form Window { get; }
		
		void SetTextAction(string text);
		void Close();
		object Invoke(Delegate method);
		IAsyncResult BeginInvoke(Delegate method);

	}

	public interface IStartingWindow
	{
		event EventHandler LoadedForm;

		event EventHandler<ProgramRelayFBD.ActionEventArgs<string>> ChangedAction;

		event EventHandler BreakingHelloWindow;

		event EventHandler ResumingHelloWindow;		

		void FireLoadedForm();
	}
}
