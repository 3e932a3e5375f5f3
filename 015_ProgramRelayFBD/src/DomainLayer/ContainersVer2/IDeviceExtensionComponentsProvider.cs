using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Провайдер компонентов дерева модулей расширения
/// </summary>
public interface IDeviceExtensionComponentsProvider
{
    /// <summary>
    /// Создать подуровень дерева по найденной модели модуля расширения в документе
    /// </summary>
    /// <param name="moduleModel">Модель модуля расширения</param>
    /// <returns>Подуровень дерева по найденной модели модуля расширения в документе</returns>
    NTreeNode CreateModuleModelTreeNode(IDeviceModuleModelInfo moduleModel);
}
