/*
 * Two start pages, implicitly numbered ProjectScheme 0 and FirstScreen 1.
 */
namespace ProgramRelayFBD
{
    internal enum HomePage
    {
        ProjectScheme,
        FirstScreen
    }

}
