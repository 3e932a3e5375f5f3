/*
 * Immutable pair of source and destination file names for a device template import. No arguments
 * are checked.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	public class ImportDeviceTemplateCommand
	{
		public string SourceFileName { get; }

		public string DestinationFileName { get; }
		
		public ImportDeviceTemplateCommand(string sourceFileName, string destinationFileName)
		{
			SourceFileName = sourceFileName;
			DestinationFileName = destinationFileName;
		}
	}
}
