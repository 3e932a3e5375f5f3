/*
 * Command to serialize an ST program element to a file. It adds the ids of nested elements, the
 * target file name, the export meta data and a minimum required version string to the element id
 * that the base export command holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting;

public class SerializeStProgramElementCommand : ExportStProgramElementCommand
{
    public IReadOnlyList<Guid> NestedElements { get; }

    public string FileName { get; }

    public ExtensionProgramElementMetaData ExtensionProgramElementMetaData { get; }

    public string MinRequiredVersion { get; }

    public SerializeStProgramElementCommand(Guid stProgramElementUId, IEnumerable<Guid> nestedElements, string fileName,
        ExtensionProgramElementMetaData extensionProgramElementMetaData,
        string minRequiredVersion) : base(
        stProgramElementUId)
    {
        // Copied into an array; a null sequence throws ArgumentNullException.
        NestedElements = nestedElements.ToArray();
        FileName = fileName;
        ExtensionProgramElementMetaData = extensionProgramElementMetaData;
        MinRequiredVersion = minRequiredVersion;
    }
}
