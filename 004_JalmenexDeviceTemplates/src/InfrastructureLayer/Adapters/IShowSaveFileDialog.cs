/*
 * Asks the user for one file path to save to.
 */
namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters
{
    public interface IShowSaveFileDialog
    {
        string Show(string filter, string dialogBoxTitle);
    }
}
