using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Link to the device while a program, its configuration or firmware is written to it.
    /// </summary>
    public interface IDeviceCommunication
    {
        /// <summary>
        /// Writes the parameter to the device; a read-only parameter is skipped. The message tells
        /// what failed when the device does not take the value.
        /// </summary>
        void WriteParameter(IParameter parameter, string failureMessage);

        /// <summary>
        /// Reads the parameter and fails with the message when its value is none of the given ones.
        /// </summary>
        void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage);

        /// <summary>
        /// Tells the device to take the written program and configuration.
        /// </summary>
        void SendLoadCmd(bool isChecking = false);

        void OpenPort();

        /// <summary>
        /// Sends the data and reads the answer up to the end byte; false when no answer came.
        /// </summary>
        bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte);

        bool TryClosePort();

        /// <summary>
        /// Fails when the loader of the device is not the one that the description expects.
        /// </summary>
        void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion);
    }
}
