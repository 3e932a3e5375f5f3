/*
 * Logs an exception together with a message, asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface ILogger
{
    Task Log(Exception exception, string message);
}
