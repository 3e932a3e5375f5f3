using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using System;
using System.Reflection;

namespace ProgramRelayFBD.Helper
{
  /// <summary>
  /// Конвертер DateTime для телеметрии и параметров модели
  /// </summary>
  internal sealed class DeviceDateTimeConverter : ParameterValueBaseConverter
  {
    #region Конструкторы

    /// <summary>
    /// Конструктор конвертера
    /// </summary>
    /// <param name="parameter">Параметр телеметрии</param>
    /// <param name="model">Параметры модели</param>
    /// <param name="propertyName">Имя свойства</param>
    public DeviceDateTimeConverter(IParameter parameter, object model, string propertyName)
      : base(parameter, model, propertyName)
    {
    }

    #endregion

    #region Методы

    /// <summary>
    /// Обновить модель
    /// </summary>
    /// <param name="error">Ошибка</param>
    /// <returns>Статус</returns>
    public override bool UpdateModel(out string error)
    {
      bool result = true;
      error = string.Empty;

      // Установка резултата в параметры
      PropertyInfo modelProperty = _model.GetType().GetProperty(_propertyName);
      try
      {
        // Parses with the current culture, so the same device text can succeed or fail depending
        // on regional settings.
        var modelValue = DateTime.Parse(_parameter.Value);
        // The model property must accept a DateTime, otherwise SetValue throws and is reported
        // below.
        modelProperty.SetValue(_model, modelValue, null);
      }
      catch(Exception ex)
      {
        // Подготовка сообщения об ошибке
        error = string.Format("<b>{0} {1}.</b> {2}", Jalmenex.ExternalInterfaces.Properties.Resources.ReadFromParameterError, _propertyName, ex.Message);
        // Any parse or assignment failure is reported through the error text instead of thrown;
        // the model keeps its old value.
        result = false;
      }

      return result;
    }

    #endregion


  }
}
