/*
 * Maps a project file's extension to a storage format and reports whether a converter should run,
 * which happens only for ".tpl". All comparisons are exact and case-sensitive.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using System;
using System.IO;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

internal sealed class DetermineStorageFormat : IShouldRunConveter
{
    public StorageFormat DetermineByProjectFileName(string fileName)
    {
        // Path.GetExtension returns null only for a null name. A name without an extension yields
        // an empty string, which throws NotSupportedException like any other unknown extension.
        var extension = Path.GetExtension(fileName);

        return extension switch
        {
            ".owle" => StorageFormat.Json,
            ".owl" => StorageFormat.Binary,
            null => StorageFormat.None,
            _ => throw new NotSupportedException(Resources.CannotOpenFileDueFormat)
        };
    }

    public bool Should(string fileName)
    {
        return Path.GetExtension(fileName) == ".tpl";
    }
}
