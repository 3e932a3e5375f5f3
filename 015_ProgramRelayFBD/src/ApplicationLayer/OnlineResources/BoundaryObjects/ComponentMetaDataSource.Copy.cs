using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

/// <summary>
/// Объект передачи данных
/// </summary>
/// <param name="MetaData">Мета данные компонента</param>
/// <param name="Location">Физическое расположение файла с данными компонентов (путь, URI, URL)</param>
public class ComponentMetaDataSource
{
    /// <summary>
    /// Component metadata paired with where its file is located, which may be a path, a URI or a
    /// URL.
    /// </summary>
    public ComponentMetaDataBase MetaData { get; }

    public string Location { get; }

    public ComponentMetaDataSource(ComponentMetaDataBase metaData, string location)
    {
        MetaData = metaData;
        Location = location;
    }
}
