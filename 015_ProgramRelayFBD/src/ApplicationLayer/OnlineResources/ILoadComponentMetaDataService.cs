/*
 * Loads a ComponentMetaDataSource asynchronously for one online component entity.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface ILoadComponentMetaDataService
{
    Task<ComponentMetaDataSource> LoadComponentMetaData(ComponentManagerOnlineEntity component);
    
}
