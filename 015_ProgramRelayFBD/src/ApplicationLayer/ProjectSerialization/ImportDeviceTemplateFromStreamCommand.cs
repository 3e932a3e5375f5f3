/*
 * Immutable pair of source and destination streams for a device template import. Neither stream is
 * checked for null.
 */
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	public class ImportDeviceTemplateFromStreamCommand
	{
		public Stream Source { get; }

		public Stream Destination { get; }

		public ImportDeviceTemplateFromStreamCommand(Stream stream, Stream destination)
		{
			Source = stream;
			Destination = destination;
		}
	}
}
