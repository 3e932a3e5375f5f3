/*
 * Returns the current firmware version.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IFirmwareVersionRepository
    {
        Version GetActualFirmwareVersion();
    }
}
