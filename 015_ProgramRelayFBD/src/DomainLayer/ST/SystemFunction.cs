/*
 * Named system function entity whose unique attribute is its source file id rather than its name.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class SystemFunction : Entity<Guid>
    {
        public SystemFunction(string name, Guid sourceFileId)
        {
            Name = name;
            SourceFileId = sourceFileId;
        }

        public string Name { get; }

        public Guid SourceFileId { get; }

        protected override Guid GetUniqueAttribute() => SourceFileId;
    }
}
