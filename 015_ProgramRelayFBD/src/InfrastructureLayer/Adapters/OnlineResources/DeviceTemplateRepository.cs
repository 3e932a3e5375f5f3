/*
 * Keeps an in-memory map from a device template's unique id to the path of its template file,
 * filled by hand through the public methods or rebuilt by Deserialize. Deserialize scans the local
 * network devices folder and its subfolders for "*.dvtp*" files. Each file that is a zip archive
 * with a "MetaData" entry has its metadata read. Files whose metadata satisfies the given
 * specification are deleted from disk. The rest are registered under their metadata's unique id. A
 * failure on one file is logged and the scan goes on with the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

public sealed class DeviceTemplateRepository : IDeviceTemplateRepository
{
    /// <summary>
    /// Template id to file path; ids are unique, so a second Add with the same id throws.
    /// </summary>
    private readonly Dictionary<Guid, string> _deviceTemplates;

    public DeviceTemplateRepository()
    {
        _deviceTemplates = new Dictionary<Guid, string>();
    }

    public bool ContainsTemplate(Guid templateId)
    {
        return _deviceTemplates.ContainsKey(templateId);
    }

    public void AddTemplate(Guid templateId, string templateFileName)
    {
        _deviceTemplates.Add(templateId, templateFileName);
    }

    public void RemoveTemplate(Guid templateId)
    {
        // Removing an id that is not present does nothing.
        _deviceTemplates.Remove(templateId);
    }

    public void RemoveAllTemplates()
    {
        _deviceTemplates.Clear();
    }

    internal async Task Deserialize(IReadFromFileService readFromFile, IMetaDataReader deviceMetaDataReader,
        IMessageLog logger, ISpecification<ComponentMetaDataBase> componentExistSpecification)
    {
        // Cleared first so the map reflects only the files found by this scan.
        _deviceTemplates.Clear();

        if (!Directory.Exists(Brand.Current.LocalNetDevicesPath))
        {
            Directory.CreateDirectory(Brand.Current.LocalNetDevicesPath);
        }

        foreach (var file in Directory.GetFiles(Brand.Current.LocalNetDevicesPath, "*.dvtp*",
                     SearchOption.AllDirectories))
        {
            try
            {
                // Files that are not zips or have no "MetaData" entry are skipped silently,
                // without a log entry.
                if (!Zipper.IsZipped(file) || !Zipper.ContainsEntry(file, "MetaData"))
                {
                    continue;
                }

                var componentMetadata = await readFromFile.ReadAsync(file,
                    stream => deviceMetaDataReader.ReadFromZipStreamAsync(stream, ComponentTypesEnum.Device));
                // A file whose component satisfies the specification is removed from disk and
                // never registered.
                if (componentExistSpecification.IsSatisfied(componentMetadata))
                {
                    File.Delete(file);
                    continue;
                }

                // If two files carry the same unique id, this Add throws for the second. The catch
                // below logs it, and only the first file stays mapped.
                _deviceTemplates.Add(componentMetadata.UniqueId, file);
            }
            catch (Exception ex)
            {
                logger.AddError(ex.Message);
            }
        }
    }
}
