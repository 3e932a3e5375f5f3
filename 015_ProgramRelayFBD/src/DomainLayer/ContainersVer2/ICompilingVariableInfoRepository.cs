using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий информации о переменных для проведения компиляции
/// </summary>
public interface ICompilingVariableInfoRepository
{
    /// <summary>
    /// Call this before LoadByUniqueId to check that a variable with the given identifier is
    /// present for compilation.
    /// </summary>
    bool Contains(Guid variableInfoUId);

    /// <summary>
    /// Returns the variable info stored under the given identifier.
    /// </summary>
    BaseVariableInfo LoadByUniqueId(Guid variableInfoUId);


    /// <summary>
    /// Загрузить входные переменные для маски битов. Обеспечивает сортировку переменных по возрастанию Bits
    /// </summary>
    /// <param name="program">Программа</param>
    /// <returns>Входные переменные для маски битов</returns>
    IEnumerable<BaseInputVariableInfo> LoadInputVariablesForBitMask(Jalmenex.ProgrammableRelay.ProgramCode program);

    /// <summary>
    /// Загрузить входные переменные, кроме переменных для маски битов
    /// </summary>
    /// <param name="program">Программа</param>
    /// <returns>Входные переменные кроме переменных для маски битов</returns>
    IEnumerable<BaseInputVariableInfo> LoadInputVariablesButBitMask(Jalmenex.ProgrammableRelay.ProgramCode program);

    /// <summary>
    /// Загрузить выходные переменные для маски битов. Обеспечивает сортировку переменных по возрастанию Bits
    /// </summary>
    /// <param name="program">Программа</param>
    /// <returns>Выходные переменные для маски битов</returns>
    IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesForBitMask(Jalmenex.ProgrammableRelay.ProgramCode program);

    /// <summary>
    /// Загрузить выходные переменные, кроме переменных для маски битов
    /// </summary>
    /// <param name="program">Программа</param>
    /// <returns>Выходные переменные кроме переменных для маски битов</returns>
    IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesButBitMask(Jalmenex.ProgrammableRelay.ProgramCode program);

    /// <summary>
    /// Stores the variable together with the element that contains it on the diagram. The bit-mask
    /// and non-bit-mask loads later split this stored set by program.
    /// </summary>
    void Store(BaseVariableInfo variableInfo, Element container);

    /// <summary>
    /// Returns every stored variable, whether it belongs to a bit mask or not.
    /// </summary>
    IEnumerable<BaseVariableInfo> LoadAll();
}
