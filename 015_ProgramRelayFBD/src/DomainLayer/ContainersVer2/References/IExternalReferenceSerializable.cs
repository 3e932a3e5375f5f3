namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Implemented by objects that serialize themselves through a snapshot instead of their own
/// references.
/// </summary>
public interface IExternalReferenceSerializable
{
    /// <summary>
    /// Сделать снимок объекта для сериализации. Для того чтобы исключить ссылки на проблемные объекты
    /// </summary>
    /// <returns>Объект снимка</returns>
    object CreateSnapshot();
}
