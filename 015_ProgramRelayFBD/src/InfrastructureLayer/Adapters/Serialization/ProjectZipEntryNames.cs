/*
 * Fixed names for the sections and entries of a project zip archive; the code that writes an entry
 * and the code that reads it must use the same constant.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

internal class ProjectZipEntryNames
{
    internal const string TemplateSectionName = "Template";
    internal const string MetaDataSectionName = "MetaData";
    internal const string ProjectEntryName = "Project";
    internal const string VisualizationEntryName = "Visualization";
    internal const string StFunctionsEntryName = "StFunctions";
    internal const string StFunctionBlocksEntryName = "StFunctionBlocks";
    internal const string MinRequiredVersionName = "MinRequiredVersion";
}
