/*
 * Loads an online component into a destination path asynchronously and returns the resulting
 * MetaDataFile.
 */
using System.Threading.Tasks;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface ILoadFileService
{
    Task<MetaDataFile> LoadOnlineComponentToPathAsync(ComponentManagerOnlineEntity onlineComponent, string destinationPath);
}
