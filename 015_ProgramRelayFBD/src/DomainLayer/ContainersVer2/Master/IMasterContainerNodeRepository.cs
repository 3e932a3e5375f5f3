using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

/// <summary>
/// Репозиторий узлов мастер-контейнера
/// </summary>
public interface IMasterContainerNodeRepository
{
    /// <summary>
    /// Добавить узел, который описывает переменную
    /// </summary>
    /// <param name="node">Узел</param>
    /// <param name="variableLocation">Расположения переменной в декскрипторе</param>
    void AddNode(NodeThatDescribeVariable node, VariableLocation variableLocation);

    /// <summary>
    /// Найти узел по удаленной переменной
    /// </summary>
    /// <param name="variableInfo">Удаленная переменная, по которой осуществляется поиск</param>
    /// <returns>Узел</returns>
    NodeThatDescribeVariable GetByRemoteVariable(RemoteNetworkVariableInfo variableInfo);

    /// <summary>
    /// Найти узел по связываемой переменной
    /// </summary>
    /// <param name="variableInfo">Информация о переменной, по которой осуществляется поиск</param>
    /// <returns>Узел</returns>
    NodeThatDescribeVariable GetByBindingVariable(BaseVariableInfo variableInfo);

    /// <summary>
    /// Найти узел по расположению переменной в декскрипторе
    /// </summary>
    /// <param name="location">Расположение</param>
    /// <returns>Узел</returns>
    NodeThatDescribeVariable GetByVariableLocation(VariableLocation location);

    /// <summary>
    /// Проверить, содержит ли репозиторий узлов данные по заданному расположению переменной в декскрипторе
    /// </summary>
    /// <param name="variableLocation">Расположение</param>
    /// <returns>Содержит или нет</returns>
    bool ContainsByVariableLocation(VariableLocation variableLocation);

    /// <summary>
    /// Загрузить все узлы
    /// </summary>
    /// <returns>Все узлы</returns>
    IEnumerable<NodeThatDescribeVariable> GetAll();
}
