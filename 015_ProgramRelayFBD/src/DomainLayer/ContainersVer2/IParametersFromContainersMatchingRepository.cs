/*
 * Repository offering just two operations on container parameter matchings: load every stored
 * matching, or clear them all.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий сопоставления с изменёнными параметрами контейнера
/// </summary>
public interface IParametersFromContainersMatchingRepository
{
    /// <summary>
    /// Returns the whole set; the interface has no filtered lookup.
    /// </summary>
    IEnumerable<ParametersFromContainersMatching> LoadAll();

    void Clear();
}
