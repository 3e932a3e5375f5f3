namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Result of checking a value, with the value as it was converted for the check.
    /// </summary>
    public class ValidationResultWithCorrectValue : ValidationResult
    {
        public ValidationResultWithCorrectValue(bool isSuccessful, object correctValue, string message)
            : base(isSuccessful, message, correctValue)
        {
            CorrectValue = correctValue;
        }

        public object CorrectValue { get; }
    }
}
