namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// An entry of the help index file that lies beside the program: the id of a help topic and
    /// the file that holds it.
    /// </summary>
    public sealed class HelpPageCollectionItem
    {
        public string Id { get; set; }

        public string FileName { get; set; }
    }
}
