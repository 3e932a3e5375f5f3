namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Which variable types a value can be cast to: a logical value goes to any integer or real
    /// type, an integer to any integer or real type, a real only to a real type.
    /// </summary>
    public static class VariableTypeCast
    {
        public static bool Check(VariableType from, VariableType to)
        {
            if (from == to || from == VariableType.Any || to == VariableType.Any)
            {
                return true;
            }

            var fromRank = Rank(from);
            var toRank = Rank(to);
            return fromRank > 0 && toRank > 0 && fromRank <= toRank;
        }

        private static int Rank(VariableType type)
        {
            switch (type)
            {
                case VariableType.BOOL:
                case VariableType.Bit:
                    return 1;
                case VariableType.Byte:
                case VariableType.SINT:
                case VariableType.Int16:
                case VariableType.UInt16:
                case VariableType.UnsignedInteger:
                case VariableType.Int32:
                case VariableType.UInt32:
                case VariableType.MB_INT:
                case VariableType.Long:
                    return 2;
                case VariableType.Float32:
                case VariableType.Float4:
                case VariableType.Real64FloatingPointNumber:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
