/*
 * Stores lists of description items in a file through the injected serializer, and keeps a
 * one-time backup beside that file with a ".template" suffix. The template-creating store copies
 * the current file to the backup before it overwrites the file. Loads read the backup whenever it
 * exists. A rollback replaces the file with the backup and removes the backup. As a result, the
 * backup holds the content from before the first store, and later stores do not change it until a
 * rollback uses it up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;


namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class DescriptionItemFileRepository :
        IDescriptionItemRepository
    {
        public DescriptionItemFileRepository(IDescriptionItemSerializer descriptionItemSerializer)
        {
            _descriptionItemSerializer = descriptionItemSerializer;
        }


        public void StoreToFile(
            IEnumerable<DescriptionItem> descriptionItems,
            string fileName)
        {
            var directoryPath = Path.GetDirectoryName(fileName);

            // GetDirectoryName returns null or empty for a bare file name or a root path, so only
            // paths that contain a directory part are accepted.
            if (string.IsNullOrEmpty(directoryPath))
                throw new InvalidOperationException("directory");

            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            // File.Create truncates an existing file, so the items are serialized before it.
            var data = _descriptionItemSerializer.Serialize(descriptionItems).ToArray();
            using (var stream = File.Create(fileName))
            {
                stream.Write(data, 0, data.Length);
            }
        }

        public void StoreToFileWithTemplateCreating(
            IEnumerable<DescriptionItem> descriptionItems,
            string fileName)
        {
            // Only the first store creates the backup; an existing template is never refreshed, so
            // it keeps the oldest content.
            if (!File.Exists($"{fileName}.template"))
            {
                try
                {
                    // The copy fails when the file does not exist yet, and any failure becomes
                    // FileTemplateNotCreatedException with nothing written.
                    File.Copy(fileName, $"{fileName}.template", true);
                }
                catch (Exception)
                {
                    throw new FileTemplateNotCreatedException();
                }
            }

            StoreToFile(descriptionItems, fileName);
        }

        public IEnumerable<DescriptionItem> LoadFromTemplateIfExist(
            string fileName)
        {
            var templateFileName = $"{fileName}.template";
            // For example, when "a.cfg.template" exists, the call reads the template and ignores
            // "a.cfg".
            return Load(File.Exists(templateFileName) ? templateFileName : fileName);
        }

        private IEnumerable<DescriptionItem> Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return _descriptionItemSerializer.Deserialize(stream);
        }

        public async Task<IEnumerable<DescriptionItem>> LoadFromTemplateIfExistAsync(
            string fileName)
        {
            var templateFileName = $"{fileName}.template";
            return await LoadAsync(File.Exists(templateFileName) ? templateFileName : fileName);
        }

        private async Task<IEnumerable<DescriptionItem>> LoadAsync(string fileName)
        {
            // FileOptions.Asynchronous lets the serializer's asynchronous reads run as real
            // asynchronous I/O, and FileShare.Read still lets other readers open the file.
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous);
            return await _descriptionItemSerializer.DeserializeAsync(stream);
        }

        public void RollBackToTemplate(string fileName)
        {
            var templateFileName = $"{fileName}.template";
            if (!File.Exists(templateFileName))
                return;

            // File.Move throws when the destination exists, so the current file is deleted first;
            // File.Delete does nothing if the file is already missing.
            File.Delete(fileName);
            File.Move(templateFileName, fileName);
        }


        private readonly IDescriptionItemSerializer _descriptionItemSerializer;
    }
}
