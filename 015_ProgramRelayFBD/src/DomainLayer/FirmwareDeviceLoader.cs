/*
 * Hands a firmware stream to the device through a programming dialog. WriteStreamToDevice builds a
 * FirmwareForm for the stored version and passes it to the settings facade as a
 * ProgrammingPresenter, together with this loader, the device channel and the stream. The
 * configuration members carry no work, the parameter count is zero, and marquee progress is not
 * supported.
 */
using System;
using System.IO;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class FirmwareDeviceLoader : IDeviceLoader
    {
        private readonly IProjectSettingsFacade _formPresenter;
        private readonly string _version;

        /// <summary>
        /// Both values are kept for the life of the loader, and the version is given to each form
        /// that WriteStreamToDevice creates.
        /// </summary>
        internal FirmwareDeviceLoader(string version, IProjectSettingsFacade formPresenter)
        {
            _formPresenter = formPresenter;
            _version = version;
        }

        public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication,
                                       CancellationToken cancellationToken)
        {
        
        }

        public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress,
                                                                 IDeviceCommunication deviceCommunication,
                                                                 CancellationToken cancellationToken)
        {
        
        }

        public int GetConfigurationParametersCount()
        {
            return 0;
        }

        public void SetProgressMaxValue(int value)
        {
        }

        public void SetProgressValue(int value, string message)
        {
        }

        public void StartMarqueeProgress()
        {
            // A caller that asks for indeterminate progress gets NotSupportedException rather than
            // a silent no-op.
            throw new NotSupportedException();
        }

        public void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication)
        {
            // Each call builds a new form, and the facade's StoreToDevice decides what is done
            // with the presenter.
            var form = new FirmwareForm(_version);
            _formPresenter.StoreToDevice(new ProgrammingPresenter(
                                             form,
                                             this,
                                             deviceCommunication,
                                             framesStream));
        }
    }
}
