/*
 * Keeps additional program file records in an in-memory list, in the order they were added, and
 * refuses a record whose Name equals one already stored.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2 {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using DomainLayer.ContainersVer2;

	internal sealed class AdditionalProgramFileRecordRepository :
			ApplicationLayer.ContainersVer2.IAdditionalProgramFileRecordRepository {
		private readonly List<AdditionalProgramFileRecord> _additionalFiles = new List<AdditionalProgramFileRecord>();

		public IEnumerable<AdditionalProgramFileRecord> GetAllRecords() {
			return _additionalFiles;
		}

		public void AddRecord(AdditionalProgramFileRecord record) {
			// Duplicate names are refused with InvalidOperationException before the list changes,
			// so stored names stay unique.
			if (_additionalFiles.Any(f => f.Name == record.Name)) {
				throw new InvalidOperationException();
			}

			_additionalFiles.Add(record);
		}
	}
}
