/*
 * Message output that can also write an exception with an optional message, and can write
 * information messages.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IMessageAdapter : IMessageStreamOut
    {
        void WriteMessage(Exception exception, string message = null);
        void WriteInformationMessage(string message);
    }
}
