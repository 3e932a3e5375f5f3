/*
 * Carries the version of a project to update; it holds no logic.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	public sealed class UpdateOldProjectCommand
    {
        public Version ProjectVersion { get; }

        public UpdateOldProjectCommand(Version projectVersion)
        {
            ProjectVersion = projectVersion;
        }
    }
}
