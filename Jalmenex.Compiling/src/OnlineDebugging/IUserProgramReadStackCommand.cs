using System.Collections.Generic;

namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// A command that reads a value from the stack; the device answers with DataSize bytes.
    /// </summary>
    public interface IUserProgramReadStackCommand : IUserProgramStackCommand
    {
        int DataSize { get; }

        void SetElementShapeValue(IEnumerable<byte> value);
    }
}
