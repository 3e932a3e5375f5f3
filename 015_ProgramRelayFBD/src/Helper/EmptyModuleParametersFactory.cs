using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using System.Collections.Generic;

namespace ProgramRelayFBD.Helper
{
  /// <summary>
  /// Фабрика пустых параметров модуля для передачи между обработчиками событий.
  /// </summary>
  internal sealed class EmptyModuleParametersFactory : IDeviceModuleParametersFactory
  {
    #region Методы

    /// <summary>
    /// Возвращает сгенерированные параметры модуля
    /// </summary>
    /// <param name="inputParameters">Параметры для заполнения входов (ModbusV3)</param>
    /// <param name="outputParameters">Параметры для заполнения выходов (ModbusV3)</param>
    /// <param name="generatorFacade">Фасад для генератора этого модуля или на NotSupported</param>
    /// <returns>Параметры модуля</returns>
    public BaseModuleParameters CreateModuleParameters(IEnumerable<IParameter> inputParameters,
      IEnumerable<IParameter> outputParameters, IGeneratorFacade generatorFacade)
    {
      // Always yields null, whatever inputs or facade are passed; callers must accept a null
      // parameters object.
      return null;
    }

    #endregion

    #region Синглтон

    /// <summary>
    /// Экземпляр фабрики
    /// </summary>
    private static readonly IDeviceModuleParametersFactory _instance = new EmptyModuleParametersFactory();

    /// <summary>
    /// A single shared instance; the private constructor keeps others from being made.
    /// </summary>
    internal static IDeviceModuleParametersFactory Instance => _instance;

    #endregion

    /// <summary>
    /// Конструктор класса
    /// </summary>
    private EmptyModuleParametersFactory()
    { }
  }
}
