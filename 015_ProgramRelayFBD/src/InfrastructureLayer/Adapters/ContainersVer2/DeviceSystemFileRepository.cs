/*
 * Reads the system files of a device out of zip packages. Load is a lazy iterator. When the
 * optional target provider gives a path, it opens only that file; otherwise it walks every stream
 * the packet reader returns for the device packages folder. Each package whose ".tag" description
 * names the device and that has a list entry yields its listed files, each extracted into memory
 * with its Modbus address parsed. Both public methods run Load anew, so counting also extracts
 * every file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Системные файлы приборов из их пакетов: прежде из пакета, из которого взята цель прибора,
    /// иначе из пакета, описание которого в записи ".tag" называет прибор;
    /// список его системных файлов лежит в записи <see cref="ListEntryName"/> массивом
    /// <see cref="DeviceSystemFileStoreModel"/> в JSON: имя файла, путь его записи в пакете и
    /// адрес файла в приборе по Modbus в шестнадцатеричном виде с приставкой 0x.
    /// </summary>
    public sealed class DeviceSystemFileRepository : IDeviceSystemFileRepository
    {
        internal const string ListEntryName = "SystemFiles.json";
        private const string DescriptionEntryName = ".tag";

        private readonly IReadDevicePacketFileService _readDevicePacketFile;
        private readonly IPackagePathProvider _packagePathProvider;
        private readonly ITargetPathProvider _targetPathProvider;

        public DeviceSystemFileRepository(IReadDevicePacketFileService readDevicePacketFile, IPackagePathProvider packagePathProvider,
            ITargetPathProvider targetPathProvider = null)
        {
            _readDevicePacketFile = readDevicePacketFile;
            _packagePathProvider = packagePathProvider;
            // A null target provider means the package folder is always scanned.
            _targetPathProvider = targetPathProvider;
        }

        /// <summary>
        /// The work runs synchronously inside Load. Cancellation is checked before each file is
        /// yielded, so a cancel between files ends with OperationCanceledException, and the await
        /// of a completed task adds no waiting.
        /// </summary>
        public async IAsyncEnumerable<DeviceSystemFile> LoadByDevValue(string devValue, [EnumeratorCancellation] CancellationToken token = default)
        {
            foreach (var file in Load(devValue))
            {
                token.ThrowIfCancellationRequested();
                yield return file;
            }

            await Task.CompletedTask;
        }

        public Task<int> CountByDevValue(string devValue)
        {
            // The count comes from a full load, so every listed entry is read and extracted to be
            // counted.
            return Task.FromResult(Load(devValue).Count());
        }

        private IEnumerable<DeviceSystemFile> Load(string devValue)
        {
            // When a target path is found, only that package is read. If it does not describe this
            // device, nothing is yielded and the folder is not scanned.
            var targetPath = _targetPathProvider?.GetTargetPathByDevValue(devValue);
            foreach (var stream in targetPath != null ? new Stream[] { File.OpenRead(targetPath) }
                         : _readDevicePacketFile.ReadFromDirectory(_packagePathProvider.GetDevicePackagesPath()))
            {
                // The usings inside the iterator also close the stream and zip when the consumer
                // stops early, because disposing the enumerator runs them.
                using (stream)
                using (var packet = ZipFile.Read(stream))
                {
                    // A package is skipped both when it belongs to another device and when it has
                    // no list entry.
                    if (!IsPacketOf(packet, devValue) || packet[ListEntryName] == null)
                        continue;

                    // A list whose JSON is null gives no files. Property names are matched
                    // case-sensitively by default.
                    var list = JsonSerializer.Deserialize<DeviceSystemFileStoreModel[]>(ReadEntry(packet[ListEntryName]))
                        ?? new DeviceSystemFileStoreModel[0];
                    foreach (var item in list)
                    {
                        // A listed path with no entry in the package stops the whole enumeration
                        // with this exception.
                        var entry = packet[item.FilePath]
                            ?? throw new DeviceSystemFileNotFoundException(item.FilePath);
                        yield return new DeviceSystemFile(item.FileName, item.FilePath, ParseAddress(item.IdxModBus), ReadEntry(entry));
                    }
                }
            }
        }

        private static bool IsPacketOf(ZipFile packet, string devValue)
        {
            var descriptionEntry = packet[DescriptionEntryName];
            if (descriptionEntry == null)
                return false;

            using var memory = new MemoryStream(ReadEntry(descriptionEntry));
            // DEV values are compared ignoring case, so "ABC" matches "abc". A description that
            // loads as null never matches a non-null devValue.
            return string.Equals(DeviceDescription.LoadDescription(memory)?.Dev, devValue, StringComparison.OrdinalIgnoreCase);
        }

        private static byte[] ReadEntry(ZipEntry entry)
        {
            using var memory = new MemoryStream();
            // The whole entry is extracted into memory before its bytes are returned.
            entry.Extract(memory);
            return memory.ToArray();
        }

        private static ushort ParseAddress(string text)
        {
            // The "0x" prefix is optional in either case, so "0x1A2B" and "1A2B" both give 6699.
            // Values above FFFF throw OverflowException, and bad digits throw FormatException.
            var digits = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
            return ushort.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
