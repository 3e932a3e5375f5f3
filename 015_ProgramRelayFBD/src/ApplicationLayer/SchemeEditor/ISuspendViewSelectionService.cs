/*
 * Declares SuspendAndResume around a caller's action on an NDocument, in a synchronous overload
 * and an awaitable one.
 */
using System;
using System.Threading.Tasks;
using Nevron.Diagram;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface ISuspendViewSelectionService
    {
        void SuspendAndResume(NDocument document, Action action);

        Task SuspendAndResume(NDocument document, Func<Task> action);
    }
}
