/*
 * Single-method contract to initialize an element.
 */
namespace ProgramRelayFBD
{
    internal interface IElementInitializator
    {
        void InitializeElement();
    }
}
