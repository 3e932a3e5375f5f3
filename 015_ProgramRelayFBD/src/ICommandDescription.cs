namespace ProgramRelayFBD
{
    /// <summary>
    /// A command with the title and the description that its menu item shows.
    /// </summary>
    public interface ICommandDescription
    {
        ICommand Command { get; }

        string Title { get; }

        string Description { get; }
    }
}
