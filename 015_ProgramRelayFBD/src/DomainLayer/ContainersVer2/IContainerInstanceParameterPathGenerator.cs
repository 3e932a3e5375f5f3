namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    using System;

    /// <summary>
    /// Путь параметра контейнера экземпляра устройства, каким его видит пользователь.
    /// </summary>
    public interface IContainerInstanceParameterPathGenerator
    {
        string GetInstancePath(Guid modelId, string path);
    }
}
