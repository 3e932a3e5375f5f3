using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    /// <summary>
    /// Определяет тип провода по описанию контакта.
    /// </summary>
    public interface IDetermineInputOutputPinTypeService
    {
        /// <summary>
        /// Определяет тип провода для ввода/вывода функции по описанию контакта.
        /// </summary>
        VariableType DetermineByInOutDescription(InOutDescription inOutDescription);

        /// <summary>
        /// Определяет тип провода для ввода/вывода модуля расширения по описанию контакта.
        /// </summary>
        VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription);
    }
}
