namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    /// <summary>
    /// Предоставляет информацию о проекте в котором
    /// разработчик работает в данный момент.
    /// </summary>
    public interface IProjectInfoProvider
    {
        /// <summary>
        /// Возвращает информацию о проекте.
        /// </summary>
        AutosaveProjectInfo GetProjectInfo();
    }
}
