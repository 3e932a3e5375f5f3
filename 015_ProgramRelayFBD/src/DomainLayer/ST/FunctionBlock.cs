namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// User-defined structured-text function block.
    /// </summary>
    public sealed class FunctionBlock : CalledProgramElement
    {
    }
}
