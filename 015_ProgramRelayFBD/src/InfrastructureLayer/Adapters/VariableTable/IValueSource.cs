using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

/// <summary>
/// Источник значений для экспорта в CSV файл.
/// </summary>
public interface IValueSource
{
    /// <summary>
    /// Получить все набор строк для записи в CSV файл.
    /// </summary>
    public IEnumerable<string> GetAll();
}
