/*
 * Defines the parsing error raised for a date-time value that falls outside the allowed range.
 * Each constructor passes its arguments unchanged to the matching ParsingException constructor.
 */
using System;

using StParser;

namespace StParser
{
    public class DateTimeOutOfRangeException : ParsingException
    {
        public DateTimeOutOfRangeException(string message) : base(message)
        {
        }
        /// <summary>
        /// The location is given as raw offset, column, line and length, with no message text.
        /// </summary>
        public DateTimeOutOfRangeException(int offset, int column, int line, int length) : base(offset, column, line, length)
        {
        }

        public DateTimeOutOfRangeException(int offset, int column, int line, int length, string message) : base(offset, column, line, length, message)
        {
        }

        public DateTimeOutOfRangeException(int offset, int column, int line, int length, string message, Exception innerException) : base(offset, column, line, length, message, innerException)
        {
        }

        /// <summary>
        /// The location is taken from the offending token, and the base class builds the message.
        /// </summary>
        public DateTimeOutOfRangeException(Token token) : base(token)
        {
        }

        public DateTimeOutOfRangeException(Token token, string message) : base(token, message)
        {
        }

        /// <summary>
        /// This overload ties the error to a syntax node rather than to a single token.
        /// </summary>
        public DateTimeOutOfRangeException(ISyntaxNode node, string message) : base(node, message)
        {
        }
    }
}
