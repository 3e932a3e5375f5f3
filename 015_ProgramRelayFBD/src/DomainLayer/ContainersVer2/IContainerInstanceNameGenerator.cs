namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;

    /// <summary>
    /// Имя контейнера экземпляра устройства (модуля расширения или настройки) в проекте.
    /// </summary>
    public interface IContainerInstanceNameGenerator
    {
        string GetContainerName(Guid modelId, string containerName);
    }
}
