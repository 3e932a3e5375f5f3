namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Whether data is valid, and the message that says why not.
    /// </summary>
    public class ValidationResult
    {
        public static readonly ValidationResult Success = new ValidationResult(true, string.Empty);

        /// <summary>
        /// A failed result with the given message.
        /// </summary>
        public ValidationResult(string message) : this(false, message)
        {
        }

        public ValidationResult(bool isSuccessful, string message) : this(isSuccessful, message, null)
        {
        }

        /// <summary>
        /// A result that also carries the object that the check refers to, e.g. the value that
        /// failed it.
        /// </summary>
        public ValidationResult(bool isSuccessful, string message, object data)
        {
            IsSuccessful = isSuccessful;
            Message = message;
            Data = data;
        }

        public static ValidationResult SuccessResult => Success;

        public bool IsSuccessful { get; }

        public string Message { get; }

        public object Data { get; }
    }
}
