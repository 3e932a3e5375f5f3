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

        public ValidationResult(bool isSuccessful, string message)
        {
            IsSuccessful = isSuccessful;
            Message = message;
        }

        public bool IsSuccessful { get; }

        public string Message { get; }
    }
}
