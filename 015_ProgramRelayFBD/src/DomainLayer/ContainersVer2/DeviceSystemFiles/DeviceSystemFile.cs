/*
 * An immutable description of a file on a device, holding a name, a path, a ushort address for
 * reading over Modbus, and a byte payload. The constructor rejects a name or path that is empty or
 * only whitespace. It copies the data into its own array, so later changes to the caller's
 * sequence are not seen. The equality attributes cover the address, the name, the path and every
 * data byte, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles
{
    /// <summary>
    /// системный файл устройства
    /// </summary>
    public class DeviceSystemFile : ValueObject<DeviceSystemFile>
    {
        /// <summary>
        /// </summary>
        /// <param name="name">Имя файла</param>
        /// <param name="path">Путь файла</param>
        /// <param name="addressByModbus">Адрес (для чтения по Modbus)</param>
        /// <param name="data"></param>
        public DeviceSystemFile(string name, string path, ushort addressByModbus, IEnumerable<byte> data)
        {
            // A whitespace-only name counts as missing and is reported as ArgumentNullException,
            // not ArgumentException.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            Name = name;
            Path = path;
            AddressByModbus = addressByModbus;
            // ToArray runs only after the name and path pass their checks, and it throws if data
            // is null.
            Data = data.ToArray();
        }

        /// <summary>
        /// Имя файла
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Путь файла
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Адрес (для чтения по Modbus)
        /// </summary>
        public ushort AddressByModbus { get; }

        public IReadOnlyCollection<byte> Data { get; }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return AddressByModbus;
            yield return Name;
            yield return Path;

            // Each byte is yielded on its own, so a 1000-byte file gives 1003 equality attributes,
            // and comparison cost grows with file size.
            foreach (var b in Data)
            {
                yield return b;
            }
        }

        public override string ToString()
        {
            // Data is left out, so two files that differ only in content print the same text.
            return $"{nameof(DeviceSystemFile)} [{nameof(Name)}={Name}, {nameof(Path)}={Path}, {nameof(AddressByModbus)}={AddressByModbus}]";
        }
    }
}
