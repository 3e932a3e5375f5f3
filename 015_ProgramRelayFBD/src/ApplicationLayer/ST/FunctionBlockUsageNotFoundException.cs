/*
 * Exception type offering the three usual constructors: no arguments, a message, or a message with
 * an inner exception.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public class FunctionBlockUsageNotFoundException : Exception
    {
        public FunctionBlockUsageNotFoundException()
        {
        }

        public FunctionBlockUsageNotFoundException(string message)
            : base(message)
        {
        }

        public FunctionBlockUsageNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
