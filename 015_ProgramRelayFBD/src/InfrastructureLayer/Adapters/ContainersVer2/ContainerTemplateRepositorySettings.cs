namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Folder of the container templates: the deployed device folder, or the temporary one while
    /// the target platform changes.
    /// </summary>
    public class ContainerTemplateRepositorySettings
    {
        public string BaseBinDevicePath { get; internal set; } = JalmenexLogicFolderPath.JalmenexLogicBinDevicePath;
    }
}
