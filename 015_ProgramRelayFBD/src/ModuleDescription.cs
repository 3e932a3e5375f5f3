namespace ProgramRelayFBD
{
    /// <summary>
    /// Описание модуля расширения, подключенного к прибору проекта.
    /// </summary>
    public sealed class ModuleDescription
    {
    }
}
