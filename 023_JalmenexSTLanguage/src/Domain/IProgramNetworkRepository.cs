using System.Collections.Generic;
using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Domain
{
    /// <summary>
    /// The program networks of the functions and function blocks, and which network calls which.
    /// </summary>
    public interface IProgramNetworkRepository
    {
        ProgramNetwork? GetByStatementName(string name);
        void StoreNetworkToCall(ProgramNetwork networkToCall, ProgramNetwork parent);
        IEnumerable<ProgramNetwork> LoadByParent(ProgramNetwork programNetwork);
    }
}
