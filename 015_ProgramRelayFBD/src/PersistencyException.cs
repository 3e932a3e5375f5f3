/*
 * Builds an exception that also records its message, and an application version when given, in
 * SerializationPresenter.Manager at construction. The parameterless form records nothing.
 */
using System;
using ProgramRelayFBD;

namespace ProgramRelayFBD
{
    public sealed class PersistencyException : ApplicationException
    {
        public PersistencyException()
        { }

        public PersistencyException(string message)
            : base(message)
        {
            // Writing Error is a side effect of creating the exception, even if it is never
            // thrown.
            SerializationPresenter.Manager.Error = message;
        }

        public PersistencyException(string message, string version)
            : base(message)
        {
            SerializationPresenter.Manager.Error = message;
            SerializationPresenter.Manager.VersionApplication = version;
        }

        public PersistencyException(string message, Exception innerException, string version)
            : base(message, innerException)
        {
            SerializationPresenter.Manager.Error = message;
            SerializationPresenter.Manager.VersionApplication = version;
        }

    }
}
