using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

/// <summary>
/// Проверяет данные для обратной совместимости.
/// </summary>
public interface ICheckImportDataForCompatibilityService
{
    /// <summary>
    /// Проверяет возможность загрузки данных в эту версию среды проектирования.
    /// </summary>
    /// <param name="archive">Архив с импортируемыми данными.</param>
    Task CheckVersion(Stream archive);
}
