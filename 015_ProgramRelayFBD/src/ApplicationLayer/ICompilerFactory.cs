/*
 * Creates a compiler for a drawing view and device description; indicator updates default to on.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.Compilers;

    public interface ICompilerFactory
    {
        BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true);
    }
}
