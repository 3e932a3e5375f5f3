/*
 * Holds a named block of file bytes; the name, limited to 32 characters, is also the record's
 * unique attribute.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General;
using ProgramRelayFBD.Properties;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
  public class AdditionalProgramFileRecord : Entity<string>
  {
    public AdditionalProgramFileRecord(string fileName, IEnumerable<byte> fileData)
    {
      // A 32-character name passes; 33 characters throws with the localized message containing the
      // name.
      if (fileName.Length > 32)
        throw new ArgumentException(string.Format(Resources.ConsistencyValidationErrorFileNameLengthIsTooLarge, fileName));
      
      Name = fileName;
      Data = fileData ?? throw new ArgumentNullException(nameof(fileData));
    }

    public string Name { get; }

    public IEnumerable<byte> Data { get; }

    protected override string GetUniqueAttribute()
    {
      return Name;
    }
  }
}
