/*
 * Event reporting build progress as an optional percentage and an optional description, both
 * defaulting to null.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public class ProjectInBuildProcessEvent : Event
    {
        public int? ProgressPercent { get; }
        public string ProcessDescription { get; }

        public ProjectInBuildProcessEvent(int? progressPercent = null, string processDescription = null)
        {
            // Lifted comparison: null > 100 is false, so null passes, and only values above 100
            // throw; for example, 101 throws and 100 passes.
            if (progressPercent  > 100)
                throw new ArgumentOutOfRangeException(nameof(progressPercent));
            
            ProgressPercent = progressPercent;
            ProcessDescription = processDescription;
        }
    }
}
