using System;

namespace Jalmenex.ExternalInterfaces.Validators
{
    /// <summary>
    /// Link of a chain of validators: each checks the requests that it knows and hands the rest on
    /// to the next one. The chain passes a value that no link rejects.
    /// </summary>
    public abstract class BaseValidator<T>
    {
        private readonly BaseValidator<T> _successor;

        /// <summary>
        /// The successor may be null at the end of the chain.
        /// </summary>
        protected BaseValidator(BaseValidator<T> successor)
        {
            _successor = successor;
        }

        /// <summary>
        /// False when a link rejects the value; the callback then gets the reason.
        /// </summary>
        public bool IsValid(object value, T model, Rs485Request request, Action<string> errorCallback = null)
        {
            if (CanValidate(request) && !Validate(value, model, request, out var errorMessage))
            {
                errorCallback?.Invoke(errorMessage);
                return false;
            }

            return _successor?.IsValid(value, model, request, errorCallback) ?? true;
        }

        /// <summary>
        /// Whether this link checks the parameter of the request.
        /// </summary>
        protected abstract bool CanValidate(Rs485Request request);

        protected abstract bool Validate(object value, T model, Rs485Request request, out string errorMessage);
    }
}
