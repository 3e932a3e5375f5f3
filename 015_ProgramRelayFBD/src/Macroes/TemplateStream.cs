using System;
using System.IO;

namespace ProgramRelayFBD.Macroes;

/// <summary>
/// The update id is not serialized and is Guid.Empty after deserialization.
/// </summary>
[Serializable]
public sealed class TemplateStream : MemoryStream
{
    [NonSerialized]
    private Guid idLastUpdating;

    public Guid IdLastUpdating => idLastUpdating;

    public TemplateStream()
    {
    }

    /// <summary>
    /// Copies the whole source from its start, moving the source's position. A single Read may
    /// return fewer bytes than asked for, so this call reads until it has them all or the source ends.
    /// </summary>
    public TemplateStream(Stream stream, Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
        byte[] buffer = new byte[stream.Length];
        stream.Position = 0L;
        int total = 0;
        int read;
        while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            total += read;
        Write(buffer, 0, total);
    }

    public TemplateStream(Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
    }
}
