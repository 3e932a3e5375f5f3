using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class DrawingViewPresenter
    {
        /// <summary>
        /// Wraps one stepped run of the program item; the command's cancellation token is passed
        /// on to the compiler.
        /// </summary>
        internal AsyncActionCommand CreateStepCommand(
            ProgramItem programItem,
            BaseCompiler compiler)
        {
            return new AsyncActionCommand(token => compiler.StepRunning(programItem, token));
        }
    }
}
