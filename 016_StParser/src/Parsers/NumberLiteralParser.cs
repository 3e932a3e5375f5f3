using System.Globalization;
using StParser.Expressions;

namespace StParser.Parsers
{
    public static class NumberLiteralParser
    {
        /// <summary>
        /// A literal with a '.' or an exponent is a real; any other is an unsigned 32 bit integer.
        /// A value that does not fit its type is reported as an unknown token.
        /// </summary>
        public static IExpression Parse(Token token)
        {
            var isReal = token.Value.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0;

            if (isReal && float.TryParse(token.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
            {
                return new FloatExpression(token.Offset, token.Length, token.Line, token.Column, real);
            }

            if (!isReal && uint.TryParse(token.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var integer))
            {
                return new IntegerExpression(token.Offset, token.Length, token.Line, token.Column, integer);
            }

            throw new ParsingException(token);
        }
    }
}
