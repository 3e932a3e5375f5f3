using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Simulation;

/// <summary>
/// Представляет интерфейс, вычисляющий актуальные границы указанной фигуры в зависимости от текущего формата отображения
/// </summary>
public interface ICalculateShapeBoundsService
{
    /// <summary>
    /// Вычислить актуальные границы указанной фигуры в зависимости от текущего формата отображения
    /// </summary>
    /// <param name="text">Текст, который будет отображаться на фигуре</param>
    /// <param name="pinShape">Фигура для онлайн-дебаг</param>
    NRectangleF CalculateByText(string text, ShapeValue pinShape);
}
