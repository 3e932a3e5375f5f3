using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using Jalmenex.ExternalInterfaces;

namespace MVP
{
    /// <summary>
    /// View model that checks property values with the validators registered for them and keeps
    /// the message of each failed check for its view (IDataErrorInfo).
    /// </summary>
    public abstract class BaseViewModelWithValidation : BaseViewModel, IDataErrorInfo
    {
        private readonly Dictionary<string, List<Func<object, ValidationResult>>> _validators =
            new Dictionary<string, List<Func<object, ValidationResult>>>();
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Message of the failed check of the property, or an empty string.
        /// </summary>
        public string this[string columnName] => _errors.TryGetValue(columnName, out var error) ? error : string.Empty;

        /// <summary>
        /// Messages of all failed checks, one to a line; empty when every check passed.
        /// </summary>
        [Browsable(false)]
        public string Error => string.Join(Environment.NewLine, _errors.Values);

        protected void AddValidator(string propertyName, Func<object, ValidationResult> validator)
        {
            if (!_validators.TryGetValue(propertyName, out var validators))
            {
                validators = new List<Func<object, ValidationResult>>();
                _validators[propertyName] = validators;
            }

            validators.Add(validator);
        }

        /// <summary>
        /// Checks the value that is to be set to the property. The message of the first failed
        /// check is kept for the property; a passed check clears it.
        /// </summary>
        protected virtual bool Validate(object value, string propertyName)
        {
            var failure = _validators.TryGetValue(propertyName, out var validators)
                ? validators.Select(validator => validator(value)).FirstOrDefault(result => !result.IsSuccessful)
                : null;
            if (failure == null)
            {
                RemoveError(propertyName);
                return true;
            }

            SetError(propertyName, failure.Message);
            return false;
        }

        protected void SetError(string propertyName, string message)
        {
            _errors[propertyName] = message;
        }

        protected void RemoveError(string propertyName)
        {
            _errors.Remove(propertyName);
        }

        /// <summary>
        /// Runs the action at once; what it throws is handled by the calls on the result, against
        /// the given property.
        /// </summary>
        protected ExceptionCatcher CatchExceptions(Action action, string propertyName)
        {
            try
            {
                action();
                RemoveError(propertyName);
                return new ExceptionCatcher(this, propertyName, null);
            }
            catch (Exception exception)
            {
                return new ExceptionCatcher(this, propertyName, exception);
            }
        }

        /// <summary>
        /// What an action run by CatchExceptions threw, and how it is handled.
        /// </summary>
        protected sealed class ExceptionCatcher
        {
            private readonly BaseViewModelWithValidation _owner;
            private readonly string _propertyName;
            private Exception _exception;

            internal ExceptionCatcher(BaseViewModelWithValidation owner, string propertyName, Exception exception)
            {
                _owner = owner;
                _propertyName = propertyName;
                _exception = exception;
            }

            /// <summary>
            /// An exception of the given type becomes the error message of the property.
            /// </summary>
            public ExceptionCatcher HandleException<TException>() where TException : Exception
            {
                if (_exception is TException)
                {
                    _owner.SetError(_propertyName, _exception.Message);
                    _exception = null;
                }

                return this;
            }

            /// <summary>
            /// Throws again an exception that no HandleException took.
            /// </summary>
            public void HandleUnhandledException()
            {
                if (_exception != null)
                    ExceptionDispatchInfo.Capture(_exception).Throw();
            }
        }
    }
}
