namespace StParser.Assignment
{
    /// <summary>
    /// What the left side of an assignment writes to.
    /// </summary>
    public interface IAssignmentTarget
    {
        /// <summary>
        /// The name of the written variable; for a member of a block instance, the member's name.
        /// </summary>
        string Identifier { get; }
    }
}
