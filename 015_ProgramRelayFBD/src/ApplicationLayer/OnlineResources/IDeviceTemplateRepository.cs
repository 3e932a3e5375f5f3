/*
 * A template registry keyed by Guid, where AddTemplate pairs an id with a file name; it also
 * offers lookup, single removal and removal of all templates.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IDeviceTemplateRepository
{
    bool ContainsTemplate(Guid templateId);
    void AddTemplate(Guid templateId, string templateFileName);
    void RemoveTemplate(Guid templateId);
    void RemoveAllTemplates();
}
