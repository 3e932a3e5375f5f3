/*
 * Declares a single parameterless method with no result, which implementing classes supply for
 * toolbar updates.
 */
namespace ProgramRelayFBD
{
    interface IUpdaterToolbar
    {
        void UpdateToolbar();
    }
}
