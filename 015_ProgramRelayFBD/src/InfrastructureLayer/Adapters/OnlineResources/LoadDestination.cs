namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

/// <summary>
/// Куда загружать компоненты
/// </summary>
public enum LoadDestination
{
    /// <summary>
    /// Starts at one, so a zero value matches neither destination.
    /// </summary>
    ToProject = 1,
    ToLibrary = 2,
}
