namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Gives the variable under which a container is named in the linker file.
    /// </summary>
    public interface IGenerateVariableNameService
    {
        string GetVariableNameByContainerName(string containerName);
    }
}
