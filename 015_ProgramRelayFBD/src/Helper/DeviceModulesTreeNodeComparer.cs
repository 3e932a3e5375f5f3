using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Helper
{
  /// <summary>
  /// Компоратор для древа модулей устройства сортирует модули по слотам
  /// </summary>
  internal sealed class DeviceModulesTreeNodeComparer : NLightUIItemComparer
  {
    #region Синглтон

    /// <summary>
    /// Экземпляр компоратора
    /// </summary>
    private static readonly DeviceModulesTreeNodeComparer _instance = new DeviceModulesTreeNodeComparer();

    /// <summary>
    /// Экземпляр компоратора
    /// </summary>
    internal static DeviceModulesTreeNodeComparer Instance => _instance;

    #endregion

    #region Методы

    /// <summary>
    /// Функция сравнения элементов
    /// </summary>
    /// <param name="o1">Первый объект</param>
    /// <param name="o2">Второй объект</param>
    /// <returns>Какой из объектов больше или меньше</returns>
    public override int Compare(object o1, object o2)
    {
      // Slot ordering applies only when both items are TreeNodeEx with device module model info;
      // any other pair falls back to the base comparison.
      if(o1 is TreeNodeEx && o2 is TreeNodeEx)
      {
        IDeviceModuleModelInfo modelInfo1 = ((TreeNodeEx)o1).ParamsContainer.GetModelInfo() as IDeviceModuleModelInfo;
        IDeviceModuleModelInfo modelInfo2 = ((TreeNodeEx)o2).ParamsContainer.GetModelInfo() as IDeviceModuleModelInfo;

        // Сравнивание по номеру слота
        // Если модель понятна и оба слота
        if(modelInfo1 != null && modelInfo2 != null)
        {
          // Ascending slot order, e.g. slot 1 before slot 3; equal slots compare as 0, leaving
          // their relative order to the sort.
          return modelInfo1.SlotNumber.CompareTo(modelInfo2.SlotNumber);
        }
      }

      return base.Compare(o1, o2);
    }

    #endregion

    /// <summary>
    /// Конструктор класса
    /// </summary>
    public DeviceModulesTreeNodeComparer()
    {
    }
  }
}
