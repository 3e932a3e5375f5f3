/*
 * Keeps an in-memory map from template id to template file name that callers can query, add to,
 * remove from and clear; nothing is persisted.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public sealed class DeviceTemplateRepository : IDeviceTemplateRepository
{
    private readonly Dictionary<Guid, string> _deviceTemplates;

    public DeviceTemplateRepository()
    {
        _deviceTemplates = new Dictionary<Guid, string>();
    }

    public bool ContainsTemplate(Guid templateId)
    {
        return _deviceTemplates.ContainsKey(templateId);
    }

    public void AddTemplate(Guid templateId, string templateFileName)
    {
        // Dictionary.Add throws ArgumentException if the id is already present, so remove the old
        // entry before adding a replacement.
        _deviceTemplates.Add(templateId, templateFileName);
    }

    public void RemoveTemplate(Guid templateId)
    {
        // Removing an id that is absent does nothing.
        _deviceTemplates.Remove(templateId);
    }

    public void RemoveAllTemplates()
    {
        _deviceTemplates.Clear();
    }
}
