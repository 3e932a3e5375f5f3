using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

//Пустой класс для того, чтобы разделить отладочную и обычную репозиторию файлов
internal sealed class EmptyConsistencyService : ISetupConsistenceData
{
    /// <summary>
    /// Does nothing on purpose, so the regular file repository receives no debug consistency data.
    /// </summary>
    public void SetupConsistenceData(IAdditionalFileRecordRepository filesRepository)
    {
    }
}
