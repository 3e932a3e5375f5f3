using System.Collections.Generic;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Chooses the memory of a variable from what links to it.
    /// </summary>
    public interface IDetermineStorageByReferences
    {
        StorageType Determine(StorageType storageType, IEnumerable<BaseReferenceToVariableDescriptor> references);
    }
}
