namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Mode of a scheme view in which the next connector drawn closes a feedback loop; it is
    /// started from the menu and stops when that connector is placed.
    /// </summary>
    public sealed class FeedbackTool
    {
        public bool Enabled { get; private set; }

        public void Start()
        {
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }
    }
}
