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
    /// return fewer bytes than asked for, and this call does not check how many it got.
    /// </summary>
    public TemplateStream(Stream stream, Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
        byte[] buffer = new byte[stream.Length];
        stream.Position = 0L;
        stream.Read(buffer, 0, buffer.Length);
        Write(buffer, 0, buffer.Length);
    }

    public TemplateStream(Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
    }
}
