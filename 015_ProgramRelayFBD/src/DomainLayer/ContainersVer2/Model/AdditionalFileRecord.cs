/*
 * Holds one named block of file bytes tied to a Modbus address. Names longer than 32 characters
 * are rejected, and the bytes are copied into the record's own array at construction.
 */
using DomainTemplates;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

public class AdditionalFileRecord : ValueObject<AdditionalFileRecord>
{
	public int ModbusAddress { get; }

	public string Name { get; }

	public byte[] Data { get; }

	public AdditionalFileRecord(int address, string fileName, IEnumerable<byte> fileData)
	{
		if (fileName.Length > 32)
		{
			throw new ArgumentException(string.Format(Resources.ConsistencyValidationErrorFileNameLengthIsTooLarge, fileName));
		}
		Name = fileName;
		ModbusAddress = address;
		Data = fileData.ToArray();
	}

	/// <summary>
	/// Only the address and the name are yielded, so the byte contents take no part in comparison.
	/// </summary>
	protected override IEnumerable<object> GetEqualityAttributes()
	{
		yield return ModbusAddress;
		yield return Name;
	}
}
