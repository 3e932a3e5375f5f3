namespace ProgramRelayFBD.DomainLayer.Behaviors;

/// <summary>
/// Служба проверки уникальности имен переменных 
/// </summary>
internal interface INameVariableUniquenessService
{
    /// <summary>
    /// Проверить уникальность имен переменных и заменить повторяющиеся
    /// </summary>
    /// <param name="variableInfos">переменные для проверки</param>
    /// <returns>коллекция переменных с уникальными именами</returns>
    IEnumerable<BaseVariableInfo> Check(IEnumerable<BaseVariableInfo> variableInfos);
}
