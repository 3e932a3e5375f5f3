/*
 * Declares two lookups keyed by a code element Guid: one yields input metadata and the other
 * yields output metadata, both as CodeElementInputOutputMetaData sequences.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.Exporting
{
    public interface IGenerateInOutsMetaDataService
    {
        IEnumerable<CodeElementInputOutputMetaData> CreateInputsMetaDataBy(Guid codeElementId);

        IEnumerable<CodeElementInputOutputMetaData> CreateOutputsMetaDataBy(Guid codeElementId);
    }
}
