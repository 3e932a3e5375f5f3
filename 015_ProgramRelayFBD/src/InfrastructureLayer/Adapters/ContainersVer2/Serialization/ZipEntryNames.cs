/*
 * Holds the entry names used inside the container zip archives; Template and MetaData match the
 * literals written by ImportDeviceTemplateProcessor.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

class ZipEntryNames
{  
    internal const string TemplateSectionName = "Template";
    internal const string MetaDataSectionName = "MetaData";
    internal const string ProjectEntryName = "Project";
    internal const string VisualizationEntryName = "Visualization";
    internal const string StFunctionsEntryName = "StFunctions";
}
