/*
 * Hands out a wait cursor as a disposable that the caller disposes.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
    using System;

    public interface IAddOnsInstallerFacade
    {
        IDisposable CreateWaitCursor();
    }
}
