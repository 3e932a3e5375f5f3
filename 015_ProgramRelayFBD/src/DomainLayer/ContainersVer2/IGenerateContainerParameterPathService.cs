namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба генерации пути параметра в новом контейнере
/// </summary>
public interface IGenerateContainerParameterPathService
{
    /// <summary>
    /// Получить путь до экземпляара объекта в новом контейнере
    /// </summary>
    /// <param name="modelId">Id модели</param>
    /// <param name="path">первоначальный путь</param>
    /// <returns>новый путь до параметра компоновщика</returns>
    string GetInstancePath(Guid modelId, string path);
}
