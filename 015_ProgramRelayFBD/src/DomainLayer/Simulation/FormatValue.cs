
namespace ProgramRelayFBD.DomainLayer.Simulation;

/// <summary>
/// Форматы отображения значения фигуры при онлайн-дебаге
/// </summary>
public enum FormatValue
{
    /// <summary>
    /// Целочисленный формат по умолчанию.
    /// </summary>
    [MyDescription("String217")]
    UInt32,

    /// <summary>
    /// Шестнадцатеричный формат.
    /// </summary>
    [MyDescription("String214")]
    Hex
}
