/*
 * Prepares consistence data from an additional file record repository that the caller supplies.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface ISetupConsistenceData
{
    void SetupConsistenceData(ProgramRelayFBD.ApplicationLayer.ContainersVer2.IAdditionalFileRecordRepository filesRepository);
}
