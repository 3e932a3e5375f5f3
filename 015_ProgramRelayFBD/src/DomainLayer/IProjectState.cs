namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    ///     Определяет сервис, который определяет сущность текущего
    ///     проекта.
    /// </summary>
    public interface IProjectState
    {
        /// <summary>
        ///     Возвращает заголовок проекта.
        /// </summary>
        string GetTitle();
    }
}
