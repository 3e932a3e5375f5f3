using Jalmenex.Compiling;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Служба для генерации дополнительных логических элементов для заданной информации о переменной
/// </summary>
public interface IGenerateAdditionalLogicElementsService
{
    /// <summary>
    /// Сгенерировать дополнительные логические элементы
    /// </summary>
    /// <param name="variableInfo">Информация о переменой</param>
    /// <param name="data">Данные компилятора</param>
    /// <returns>Коллекция дополнительных логических элементов</returns>
    IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data);
}
