using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

/// <summary>
/// Считывает минимально требуемую версию для корректной работы импортируемых данных.
/// </summary>
public interface IMinRequiredVersionReader
{
    /// <summary>
    /// Считывает минимальную требуемую версию.
    /// </summary>
    /// <param name="archiveStream">Входной поток данных.</param>
    /// <returns>Текущая минимально требуемая версия.</returns>
    Task<string> ReadVersion(Stream archiveStream);
}
