/*
 * Clears the selection of every view of a document while an action runs, then restores each view's
 * earlier selection. The restore happens in a finally block, so the selection is put back even
 * when the action throws. The sync and async overloads share the same suspend and resume helpers.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Nevron.Diagram;
	using Nevron.Diagram.WinForm;
	using Nevron.Dom;
	using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

	public sealed class SuspendNViewSelectionService: ISuspendViewSelectionService
	{
		public void SuspendAndResume(NDocument document, Action action)
		{
			var sectionPairs = SuspendDocumentSelections(document);
			try
			{
				action();
			}
			finally
			{
				ResumeDocumentSelections(sectionPairs);
			}
		}

		public async Task SuspendAndResume(NDocument document, Func<Task> action)
		{
			var pairs = SuspendDocumentSelections(document);
			
			try
			{
				await action().WithAggregatedExceptions();
			}
			finally
			{
				ResumeDocumentSelections(pairs);
			}
		}

		private static IEnumerable<KeyValuePair<NView, NNodeList>> SuspendDocumentSelections(NDocument document)
		{
			// With no document, nothing is cleared and so nothing is restored.
			if (document is null)
			{
				return Enumerable.Empty<KeyValuePair<NView, NNodeList>>();
			}

			// ToDictionary runs eagerly, so all views are deselected before the action starts;
			// each node list is read before its DeselectAll call.
			return document.Views.OfType<NView>().ToDictionary(key => key, element =>
			{
				var value = element.Selection.Nodes;
				element.Selection.DeselectAll();
				return value;
			});
		}

		private static void ResumeDocumentSelections(IEnumerable<KeyValuePair<NView, NNodeList>> sectionPairs)
		{
			foreach(var document in sectionPairs)
			{
				document.Key.Selection.SingleSelect(document.Value);
			}
		}
	}

}
