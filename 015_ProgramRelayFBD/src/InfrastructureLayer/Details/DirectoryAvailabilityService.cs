/*
 * Tells whether a directory is writable by creating it if needed and then creating a temporary
 * file in it.
 */
using System;
using System.IO;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class DirectoryAvailabilityService : IDirectoryAvailabilityService
{
	private readonly ICreateDirectoryIfNeeded _createDirectoryIfNeeded;

	public DirectoryAvailabilityService(ICreateDirectoryIfNeeded createDirectoryIfNeeded)
	{
		_createDirectoryIfNeeded = createDirectoryIfNeeded ?? throw new ArgumentNullException("createDirectoryIfNeeded");
	}

	public bool IsAvailable(string directory)
	{
		// Null, empty or whitespace paths are unavailable without any disk access.
		if (string.IsNullOrWhiteSpace(directory))
		{
			return false;
		}

		try
		{
			_createDirectoryIfNeeded.Create(directory);
			// The random name avoids existing files, and DeleteOnClose removes the probe when the
			// using block ends.
			using (File.Create(Path.Combine(directory, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
			{
			}
			return true;
		}
		catch (Exception)
		{
			// Any failure, from the directory or from the file, counts as unavailable.
			return false;
		}
	}
}
