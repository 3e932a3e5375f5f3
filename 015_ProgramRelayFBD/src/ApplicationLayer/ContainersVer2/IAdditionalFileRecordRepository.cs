/*
 * Store of additional file records: enumerate them, append one, and get their combined size as an
 * int.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IAdditionalFileRecordRepository
    {
        IEnumerable<AdditionalFileRecord> GetAllRecords();
        void AddRecord(AdditionalFileRecord record);
        int GetAllRecordsTotalSize();
    }
}
