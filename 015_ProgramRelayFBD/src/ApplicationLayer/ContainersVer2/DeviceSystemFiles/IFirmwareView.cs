/*
 * Combines IProgrammingView with IDisposable and adds a Content string that can be both read and
 * set.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;

public interface IFirmwareView : IProgrammingView, IDisposable
{
    string Content { get; set; }
}
