/*
 * Adds a program file record by handing it straight to the injected repository; the constructor
 * rejects a null repository, so AddFileRecord never checks it.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
  internal sealed class AddProgramFileRecordService
  {
    private readonly IAdditionalProgramFileRecordRepository _additionalProgramFilesRepository;

    public AddProgramFileRecordService(
      IAdditionalProgramFileRecordRepository additionalProgramFilesRepository)
    {
      _additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new ArgumentNullException(nameof(additionalProgramFilesRepository));
    }
    
    public void AddFileRecord(AdditionalProgramFileRecord record)
    {
      // Name and data checks live in the record's own constructor, not here.
      _additionalProgramFilesRepository.AddRecord(record);
    }
  }
}
