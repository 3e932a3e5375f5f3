/*
 * Sets up, resets and releases simulation IO for a compiler.
 */
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
    public interface ISimulationIO
    {
        void InitializeIO(BaseCompiler compiler);
        void DeinitializeIO();

        void ResetIO(BaseCompiler compiler);
    }
}
