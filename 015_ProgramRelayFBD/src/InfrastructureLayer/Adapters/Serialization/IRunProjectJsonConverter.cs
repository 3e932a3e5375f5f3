using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

/// <summary>
/// Converts the project file and writes the result to the destination file; messages go to the
/// adapter when it is given.
/// </summary>
public interface IRunProjectJsonConverter
{
    /// <summary>
    /// Конвертирует проект в формат ядра 2.0 с неявными размерами массивов
    /// </summary>
    public Task Run(string fileName, string destinationFileName, IMessageAdapter messageAdapter = null);
}
