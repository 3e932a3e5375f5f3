using System.Collections.Generic;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// The debug commands that the relay runs inside the user program, as one block.
    /// </summary>
    public interface IUserProgramCommandBlock
    {
        /// <summary>
        /// The data of the commands in fragments of at most <paramref name="maxFragmentSize"/> bytes.
        /// </summary>
        IEnumerable<FragmentCommandBlock> Pack(int maxFragmentSize);
    }
}
