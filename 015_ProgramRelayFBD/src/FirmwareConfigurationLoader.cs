/*
 * Acts as a configuration loader for firmware writes. Both load methods do nothing and the
 * parameter count is zero, so all the work happens in StoreToDevice. StoreToDevice hands the
 * settings facade a ProgrammingPresenter built on a FirmwareForm for the stored version, along
 * with this loader, the connection, the frame stream and the error output.
 */
using System.IO;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD
{
    public sealed class FirmwareConfigurationLoader : IConfigurationLoader
    {
        private readonly IProjectSettingsFacade _formPresenter;
        private readonly string _version;

        internal FirmwareConfigurationLoader(string version, IProjectSettingsFacade formPresenter)
        {
            _formPresenter = formPresenter;
            _version = version;
        }

        public void Load(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
        }

        public void LoadWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
        }

        /// <summary>
        /// Zero keeps any progress range based on parameter count empty.
        /// </summary>
        public int GetParametersCount()
        {
            return 0;
        }

        public bool StoreToDevice(Stream framesStream, IDeviceCommunication deviceCommunication,
            IMessageStreamOut errorStreamOut)
        {
            return _formPresenter.StoreToDevice(new ProgrammingPresenter(new FirmwareForm(_version), this, deviceCommunication, framesStream, errorStreamOut));
        }
    }
}
