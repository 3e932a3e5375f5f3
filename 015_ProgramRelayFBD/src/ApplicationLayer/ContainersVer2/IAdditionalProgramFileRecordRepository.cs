/*
 * Reads back and appends additional program file records.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IAdditionalProgramFileRecordRepository
    {
        IEnumerable<AdditionalProgramFileRecord> GetAllRecords();
        void AddRecord(AdditionalProgramFileRecord record);
    }
}
