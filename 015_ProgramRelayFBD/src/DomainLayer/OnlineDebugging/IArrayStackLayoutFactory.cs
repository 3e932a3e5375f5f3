using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Определяет фабрики для создания экземпляра класса стековой сигнатуры
/// </summary>
public interface IArrayStackLayoutFactory
{
    /// <summary>
    /// Создаёт экземпляр класса стековой сигнатуры типа ArrayStackLayout
    /// </summary>
    /// <param name="elementType">Элементный тип массива</param>
    /// <returns>Экземпляр класса стековой сигнатуры типа ArrayStackLayout</returns>
    ArrayStackLayout Create(VariableType elementType);
}
