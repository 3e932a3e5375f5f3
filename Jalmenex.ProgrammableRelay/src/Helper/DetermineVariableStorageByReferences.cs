using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay.Helper
{
    /// <summary>
    /// Keeps a variable that something outside the program links to in the memory that the network
    /// reaches; a variable kept over a restart, or one that nothing outside reaches, stays in the
    /// memory it was asked for.
    /// </summary>
    public sealed class DetermineVariableStorageByReferences : IDetermineStorageByReferences
    {
        public StorageType Determine(StorageType storageType, IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            if (storageType == StorageType.Retain || references == null || !references.Any(item => item.IsExternal()))
            {
                return storageType;
            }

            return StorageType.Network;
        }
    }
}
