namespace ProgramRelayFBD
{
    /// <summary>
    /// Блок, который отдаёт построителю программы значения своих свойств.
    /// </summary>
    public interface IBuilderContract
    {
        int IdFB { get; }
    }
}
