/*
 * Holds the edited date, time and zone as plain state, starting at the local clock and local zone.
 * It is a leaf model with no parent, no children and no device parameters. Its node container
 * comes from an injected factory, which gets this model and the host.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace RealTimeClockModule.DomainLayer;

public class DateTimeSettingsModel : IModelInfo
{

    private readonly INodeContainerFactory _nodeContainerFactory;
    
    private DateTime _dateTime;
    private TimeZoneInfo _timeZone;

    public DateTimeSettingsModel(INodeContainerFactory nodeContainerFactory)
    {
        _nodeContainerFactory = nodeContainerFactory;
        _dateTime = DateTime.Now;
        // Because the zone starts as local, the presenter's first SyncTimeZone finds no offset and
        // leaves the time as it is.
        _timeZone = TimeZoneInfo.Local;
    }

    public DateTime DateTime
    {
        get => _dateTime;
        set => _dateTime = value;
    }

    public TimeZoneInfo TimeZone
    {
        get => _timeZone;
        set => _timeZone = value;
    }

    public bool IsModified { get; set; }
    public IModelInfo? ParentModelInfo => null;

    /// <summary>
    /// Each call asks the factory for a new container. The model only passes itself and the host
    /// along.
    /// </summary>
    public INodeContainer CreateNodeContainer(IModuleHost host) =>
        _nodeContainerFactory.CreateNodeContainer(this, host);

    public IList<IModelInfo> GetModelChildren() => new List<IModelInfo>();
    public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory) =>
        Array.Empty<IParameter>();    
}
