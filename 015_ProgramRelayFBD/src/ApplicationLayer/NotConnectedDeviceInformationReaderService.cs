using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Сведения, когда устройство не подключено или его семейство неизвестно: одна строка о том,
    /// что устройство не найдено, без изображения и без переноса в проект.
    /// </summary>
    internal sealed class NotConnectedDeviceInformationReaderService : IReadDeviceInformationService
    {
        public bool IsExportEnabled => false;

        public Image Image => null;

        public void ExportToProject()
        {
            throw new NotSupportedException();
        }

        public Task<IEnumerable<string>> GetDeviceInformation()
        {
            return Task.FromResult<IEnumerable<string>>(new[] { Resources.DeviceNotFound });
        }
    }
}
