using System;

namespace TransportLevel
{
    /// <summary>
    /// The loader refused a record or its answer could not be read. A status of zero means the
    /// answer itself was broken.
    /// </summary>
    public class LoaderProtocolException : Exception
    {
        public LoaderProtocolException(uint status, ushort loaderDeviceVersion, ushort loaderVersion)
            : base(status == 0
                ? "Ответ загрузчика поврежден."
                : $"Загрузчик отклонил пакет, код ошибки {status}.")
        {
            LoaderDeviceVersion = loaderDeviceVersion;
            LoaderVersion = loaderVersion;
        }

        /// <summary>
        /// Version of the device the loader was built for, as the loader reports it.
        /// </summary>
        public ushort LoaderDeviceVersion { get; }

        public ushort LoaderVersion { get; }
    }
}
