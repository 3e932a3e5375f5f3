namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Names of the resource files of the visualization module that describe the screen of the
    /// device and the events of its buttons.
    /// </summary>
    public sealed class VisualizationResources
    {
        public VisualizationResources(string screenResourceFileName, string buttonEventsResourceFileName)
        {
            ScreenResourceFileName = screenResourceFileName;
            ButtonEventsResourceFileName = buttonEventsResourceFileName;
        }

        public string ScreenResourceFileName { get; }

        public string ButtonEventsResourceFileName { get; }
    }
}
