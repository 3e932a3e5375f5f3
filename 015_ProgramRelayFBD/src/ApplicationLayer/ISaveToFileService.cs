/*
 * Saves text to a file with the given extension; the encoding defaults to null.
 */
using System.Text;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface ISaveToFileService
	{
		void SaveTextToFileAs(string text, string fileName, string fileExtension, Encoding encoding = null);
	}
}
