using System.Collections.Generic;
using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Сервис чтения бинарных данных из файлов с расширением
    /// rrpcm,rrpce,mrpcm,mrpce из каталога, включая все вложенные подкаталоги
    /// </summary>
    public interface IReadDevicePacketFileService
    {
        /// <summary>
        /// Возвращает поток выбранных файлов с расширением
        /// rrpcm,rrpce,mrpcm,mrpce из каталога, включая все вложенные подкаталоги
        /// </summary>
        IEnumerable<Stream> ReadFromDirectory(string directory);
    }
}
