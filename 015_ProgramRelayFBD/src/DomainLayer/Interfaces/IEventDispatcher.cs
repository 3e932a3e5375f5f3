/*
 * Contract for registering typed callbacks and raising typed events.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IEventDispatcher
    {
        IDisposable Register<T>(Action<T> action);
        void Raise<T>(T args);
    }
}
