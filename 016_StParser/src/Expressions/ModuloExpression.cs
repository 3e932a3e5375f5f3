/*
 * Tree node for the MOD operator; Left is the dividend and Right the divisor.
 */
namespace StParser.Expressions
{
    /// <summary>
    /// left MOD right
    /// </summary>
    public class ModuloExpression : BinaryExpression
    {
        public ModuloExpression(int offset, int length, int line, int column, IExpression left, IExpression right)
            : base(offset, length, line, column, left, right)
        {
        }
    }
}
