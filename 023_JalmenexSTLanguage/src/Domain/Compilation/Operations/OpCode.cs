namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// Instructions of the relay's stack machine. In code an opcode word has the high bit set, so
    /// that it differs from the operand words before it; codes from 0x8F00 up are written as they
    /// are.
    /// </summary>
    public enum OpCode : ushort
    {
        End = 0x01,
        Call,
        CallFb,
        RetFunc,
        RetFb,
        Enter,
        Exit,
        Goto,
        JumpNot,

        StackLoad,
        SGet,
        SPut,
        RsGet,
        RsPut,
        StackToStack,
        MultiPush,
        MultiDrop,
        Dup,
        Drop,
        Swap,
        Sel,

        Load,
        Save,
        RLoad,
        RSave,
        MemToMem,
        LoadI,
        SaveI,
        RLoadI,
        RSaveI,
        LoadIEx,
        SaveIEx,

        Add,
        Sub,
        Mul,
        Div,
        Mod,
        FAdd,
        FSub,
        FMul,
        FDiv,
        FAbs,
        FPow,

        And,
        Or,
        Xor,
        Not,
        ToBit,
        FirstBit,
        Extract,
        PutBit,
        LShift,
        RShift,
        Code32,
        Decode32,

        Eq,
        NEq,
        Lt,
        Le,
        Gt,
        Ge,
        FEq,
        FLt,
        FLe,
        FGt,
        FGe,

        UlongToFloat,
        FloatToUlong,

        GetTime = 0x8F00,
        GetDateTime
    }
}
