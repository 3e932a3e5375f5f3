/*
 * Keeps additional file records in an in-memory list in the order they are added, rejects a record
 * that is already stored, and totals the byte lengths of every record's Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
  sealed class AdditionalFileRecordRepository : IAdditionalFileRecordRepository
  {
    readonly List<AdditionalFileRecord> _additionalFiles = new();

    /// <summary>
    /// Returns the live list rather than a copy, so callers see records added later.
    /// </summary>
    public IEnumerable<AdditionalFileRecord> GetAllRecords() => this._additionalFiles;

    public void AddRecord(AdditionalFileRecord record)
    {
      // IndexOf compares by Equals, so this rejects any record equal to one already stored.
      if (this._additionalFiles.IndexOf(record) >= 0)
        throw new InvalidOperationException();

      this._additionalFiles.Add(record);
    }

    public int GetAllRecordsTotalSize() => this._additionalFiles.Sum(item => item.Data.Length);
  }
}
