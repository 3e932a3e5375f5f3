/*
 * Writes raw bytes or a sequence of strings to a named file asynchronously.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IWriteDataToFileService
	{
		Task WriteAsync(byte[] data, string fileName);

		Task WriteAsync(IEnumerable<string> strings, string fileName);
	}
}
