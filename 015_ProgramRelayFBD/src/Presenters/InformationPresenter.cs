using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Модель окна сведений о подключенном устройстве: строки сведений, прочитанные из устройства,
    /// его изображение и перенос настроек устройства в проект, где устройство это позволяет.
    /// </summary>
    public sealed class InformationPresenter
    {
        private readonly IFormView _mainView;
        private readonly IReadDeviceInformationService _readDeviceInformationService;

        public InformationPresenter(IFormView mainView, IReadDeviceInformationService readDeviceInformationService)
        {
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _readDeviceInformationService = readDeviceInformationService ?? throw new ArgumentNullException(nameof(readDeviceInformationService));
        }

        public Image Image => _readDeviceInformationService.Image;

        public bool IsExportEnabled => _readDeviceInformationService.IsExportEnabled;

        /// <summary>
        /// Each line is text with HTML markup, as the read service builds it.
        /// </summary>
        public Task<IEnumerable<string>> GetDeviceInformation()
        {
            return _readDeviceInformationService.GetDeviceInformation();
        }

        /// <summary>
        /// The project takes the settings of the device, so its program has to be built again.
        /// </summary>
        public void ExportToProject()
        {
            _readDeviceInformationService.ExportToProject();
            _mainView.SetNeedUpdateProgram();
        }
    }
}
