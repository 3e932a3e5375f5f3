/*
 * Provides a shared do-nothing simulation behavior: initialize, deinitialize and reset ignore the
 * compiler, and the tooltip is empty. The private constructor makes Instance the only object.
 */
using Jalmenex.Compiling;

using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class EmptySimulateElementBehavior : SimulateElementBaseBehavior
    {
        internal static SimulateElementBaseBehavior Instance => _instance;

        private static readonly SimulateElementBaseBehavior _instance = new EmptySimulateElementBehavior();

        private EmptySimulateElementBehavior()
        { }

        internal override void InitializeSimulator(BaseCompiler compiler) { }

        internal override void DeinitializeSimulator() { }

        internal override void ResetSimulator(BaseCompiler compiler) { }

        internal override string GetTooltipContent() => string.Empty;
    }
}
