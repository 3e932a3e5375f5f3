using Jalmenex.Compiling;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Блок, который отдаёт построителю программы значения своих свойств.
    /// </summary>
    public interface IBuilderContract
    {
        int IdFB { get; }

        object GetValueToBuilder(string nameProperty, IProgram program);
    }
}
