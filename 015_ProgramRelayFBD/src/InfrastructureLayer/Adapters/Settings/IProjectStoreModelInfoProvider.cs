/*
 * Maps autosave project info to the project's store model info, synchronously.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public interface IProjectStoreModelInfoProvider
{
    public ProjectStoreModelInfo Get(AutosaveProjectInfo projectInfo);
}
