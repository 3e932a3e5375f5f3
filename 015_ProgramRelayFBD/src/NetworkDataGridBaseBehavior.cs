using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы сетевых переменных, которое знает области памяти сети устройства.
    /// </summary>
    public abstract class NetworkDataGridBaseBehavior : DataGridBaseBehavior
    {
        protected NetworkDataGridBaseBehavior(IEnumerable<StorageDescription> storageDescriptions)
        {
            StorageDescriptions = storageDescriptions?.ToList() ?? new List<StorageDescription>();
        }

        public IReadOnlyList<StorageDescription> StorageDescriptions { get; }
    }
}
