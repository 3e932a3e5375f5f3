/*
 * Names the two zip entries of a device template file: the template and its metadata.
 */
namespace Jalmenex.DeviceTemplates.DomainLayer
{
    internal static class DeviceTemplateFile
    {
        internal const string TemplateSectionName = "Template";
        internal const string MetaDataSectionName = "MetaData";
    }
}
