using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    /// <summary>
    /// Интерфейс добавления контейнера для мастер-сети в репозиторий контейнеров
    /// </summary>
    public interface IAddMasterContainerNodeToRepositoryService
    {
        /// <summary>
        /// Добавление контейнера для входного параметра мастер-сети
        /// </summary>
        /// <param name="variableInfo"> Инфо о переменной мастер-сети </param>
        void AddByRemoteVariable(RemoteNetworkVariableInfo variableInfo);

        /// <summary>
        /// Добавление контейнера для команды мастер-сети
        /// </summary>
        /// <param name="variableInfo"> Инфо о команде мастер-сети </param>
        void AddByVariableAsCommand(BaseVariableInfo variableInfo);
    }
}
