/*
 * Asks the user for one or more files to open and returns their paths.
 */
namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters
{
    public interface IShowOpenFileDialog
    {
        string[] Show(string initialDirectoryPath, string filter, string dialogBoxTitle);
    }
}
