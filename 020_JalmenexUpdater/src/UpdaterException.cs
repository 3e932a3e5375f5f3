/*
 * Updater-specific exception derived from ApplicationException, offering empty, message, and
 * message-with-inner-exception constructors.
 */
using System;

namespace Jalmenex.Updater {
    public class UpdaterException : ApplicationException {
        public UpdaterException() { }

        public UpdaterException(String message) : base(message) { }

        public UpdaterException(String message, Exception innerException) : base(message, innerException) { }
    }
}
