/*
 * Loads linker description items synchronously or asynchronously and saves a collection of them
 * back.
 */
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий описаний компоновщика
/// </summary>
public interface ILinkerDescriptionItemRepository
{
    IEnumerable<DescriptionItem> LoadLinkDescriptionItems();

    /// <summary>
    /// Async counterpart of LoadLinkDescriptionItems for callers that must not block.
    /// </summary>
    Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync();

    void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> logicDescriptionItems);
}
