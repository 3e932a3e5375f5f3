/*
 * Event carrying the built project bytes; a null array throws ArgumentNullException, so
 * ProjectData is never null.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public class BuildProcessCompletedEvent : Event
    {
        public byte[] ProjectData { get; }
        
        public BuildProcessCompletedEvent(byte[] projectData)
        {
            ProjectData = projectData ?? throw new ArgumentNullException(nameof(projectData));
        }
    }
}
