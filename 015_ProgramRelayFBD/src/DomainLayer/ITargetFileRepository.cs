/*
 * Loads every available device target.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    public interface ITargetFileRepository
    {
        IEnumerable<IDeviceTarget> LoadAllTargets();
    }
}
