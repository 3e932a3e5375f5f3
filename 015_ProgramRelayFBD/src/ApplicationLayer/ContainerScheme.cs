namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Container of a scheme's tab: its views of the document.
    /// </summary>
    public partial class ContainerScheme
    {
    }
}
