/*
 * Extends the build-completed event with extra resource files. The base constructor rejects null
 * program data first; then ToList copies the resource files and throws ArgumentNullException on a
 * null sequence.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public class BuildProcessCompletedVer2Event : BuildProcessCompletedEvent
    {
        public List<AdditionalResourceFile> ResourceFiles { get; }

        public BuildProcessCompletedVer2Event(byte[] programData, IEnumerable<AdditionalResourceFile> resourceFiles) : base(programData)
        {
            ResourceFiles = resourceFiles.ToList();
        }
    }
}
