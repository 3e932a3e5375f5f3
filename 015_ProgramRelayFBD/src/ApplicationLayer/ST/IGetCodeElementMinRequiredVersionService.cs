/*
 * Declares one lookup that returns a version string for a code element Guid.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IGetCodeElementMinRequiredVersionService
{
    string GetVersionBy(Guid codeElementId);
}
