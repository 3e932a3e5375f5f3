using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Фабрика контекстных команд корневого узла расширений устройства
    /// </summary>
    public interface IDeviceExtensionRootNodeContextCommandFactory
    {
        /// <summary>
        /// Создает массив команд контекстного меню для узла расширений
        /// устройства
        /// </summary>
        NCommand[] CreateDeviceModuleContextCommands(TreeNodeEx ownerNode);
    }
}
