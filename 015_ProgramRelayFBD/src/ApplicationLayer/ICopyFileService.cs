/*
 * Copies a file into a directory, either only when it is missing or its last write time differs,
 * or asynchronously while returning a path.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface ICopyFileService
	{
		void CopyIfNotExistOrDifferentLastWriteTime(string fileSource, string directory);
		Task<string> CopyFileToPathAsync(string sourceFile, string directory);
	}
}
