/*
 * Creates the directory when it is absent; a null path is skipped and never reaches
 * CreateDirectory.
 */
using System.IO;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class CreateDirectoryIfNeeded : ICreateDirectoryIfNeeded
{
	public void Create(string directory)
	{
		if (!Directory.Exists(directory) && directory != null)
		{
			Directory.CreateDirectory(directory);
		}
	}
}
