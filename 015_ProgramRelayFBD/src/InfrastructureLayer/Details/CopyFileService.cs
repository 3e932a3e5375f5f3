/*
 * Copies files into a directory, creating the directory first when it is absent. One method
 * overwrites synchronously only when the copy looks stale; the other copies asynchronously to the
 * path the index service returns.
 */
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;


namespace ProgramRelayFBD.InfrastructureLayer.Details;


public sealed class CopyFileService : ICopyFileService
{
    private readonly IndexFileNameIfNeededService _indexFileNameIfNeeded;

    public CopyFileService(IndexFileNameIfNeededService indexFileNameIfNeeded)
    {
        _indexFileNameIfNeeded = indexFileNameIfNeeded;
    }

    public void CopyIfNotExistOrDifferentLastWriteTime(string fileSource, string directory)
    {
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        string destinationPath = Path.Combine(directory, Path.GetFileName(fileSource));

        // Any difference in UTC last-write time triggers the copy, whether the destination is
        // older or newer than the source.
        if (!File.Exists(destinationPath) ||
            File.GetLastWriteTimeUtc(destinationPath).CompareTo(File.GetLastWriteTimeUtc(fileSource)) != 0)
        {
            File.Copy(fileSource, destinationPath, true);
        }

    }

    public async Task<string> CopyFileToPathAsync(string sourceFile, string directory)
    {
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // The destination is whatever Index returns for the combined path, and the caller gets
        // that path back.
        string destinationPath = _indexFileNameIfNeeded.Index(Path.Combine(directory, Path.GetFileName(sourceFile)));

        using (Stream source = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous))
        {
            // File.Create truncates a file that already exists at that path.
            using (Stream destination = File.Create(destinationPath))
            {
                await source.CopyToAsync(destination);
                return destinationPath;
            }
        }
    }
}
