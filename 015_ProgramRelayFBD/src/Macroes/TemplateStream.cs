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
    /// Copies the whole source from its start, moving the source's position. CopyTo reads until
    /// the source ends, however few bytes a single Read returns.
    /// </summary>
    public TemplateStream(Stream stream, Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
        stream.Position = 0L;
        stream.CopyTo(this);
    }

    public TemplateStream(Guid idLastUpdating)
    {
        this.idLastUpdating = idLastUpdating;
    }
}
