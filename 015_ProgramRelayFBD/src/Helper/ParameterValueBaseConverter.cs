using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Helper
{
  /// <summary>
  /// Переносит значение параметра, считанного с прибора, в свойство модели с заданным именем.
  /// </summary>
  public abstract class ParameterValueBaseConverter
  {
    protected readonly IParameter _parameter;
    protected readonly object _model;
    protected readonly string _propertyName;

    protected ParameterValueBaseConverter(IParameter parameter, object model, string propertyName)
    {
      _parameter = parameter;
      _model = model;
      _propertyName = propertyName;
    }

    /// <summary>
    /// Записывает значение параметра в модель; false и текст ошибки, если значение не подошло.
    /// </summary>
    public abstract bool UpdateModel(out string error);
  }
}
