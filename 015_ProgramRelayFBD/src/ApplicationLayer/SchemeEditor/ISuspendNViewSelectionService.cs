/*
 * Runs an action inside SuspendAndResume on the given document, in synchronous and asynchronous
 * forms.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	using Nevron.Diagram;
	using System;
	using System.Threading.Tasks;

	public interface ISuspendNViewSelectionService
	{
		void SuspendAndResume(NDocument document, Action action);

		/// <summary>
		/// The asynchronous overload returns a Task so that callers can await the action.
		/// </summary>
		Task SuspendAndResume(NDocument document, Func<Task> action);
	}
}
