/*
 * Decides whether a document saved by one application version may be opened by the current one.
 * Newer documents throw, and documents from an older major or minor version raise a domain event.
 */
using System;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Version = System.Version;

namespace ProgramRelayFBD.DomainLayer.Project
{
    public sealed class CanOpenProjectService
    {
        public void CanOpenByVersion(Version openedDocumentVersion, Version currentVersion)
        {
            if (openedDocumentVersion > currentVersion)
            {
                throw new NotSupportedException(string.Format(Resources.String221, openedDocumentVersion));
            }

            // This point is reached only when the document is not newer, so a differing major or
            // minor means an older one, e.g. 2.3 opened by 2.5.
            if (openedDocumentVersion.Major != currentVersion.Major ||
                openedDocumentVersion.Minor != currentVersion.Minor)
            {
                DomainTemplates.DomainEvents.Raise(new ProjectWasSavedInLowerVersionOfApplicationEvent(openedDocumentVersion));
            }
        }
    }
}
