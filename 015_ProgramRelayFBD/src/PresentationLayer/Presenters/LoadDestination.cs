/*
 * Tells whether loaded content goes to the project or to the library.
 */
namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public enum LoadDestination
    {
        ToProject = 0x01,
        ToLibrary = 0x02
    }
}
