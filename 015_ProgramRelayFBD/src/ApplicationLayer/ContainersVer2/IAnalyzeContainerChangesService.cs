/*
 * Analyses changes to device containers for one device instance. Container node differences yield
 * the affected model infos, and a single parameter value change is analysed separately.
 */
using System;
using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IAnalyzeContainerChangesService
    {
        IEnumerable<IModelInfo> AnalyzeByContainerDifferences(IEnumerable<DescriptionNodeValue> differences,
            string containerName, IEnumerable<string> originallyModifiedContainerNames, Guid deviceInstanceUId);

        /// <summary>
        /// Returns nothing; the caller supplies the save-models service that the analysis works
        /// with.
        /// </summary>
        void AnalyzeByContainerParameterValue(string newValue, int parameterId, string containerName, string propertyName, Guid deviceInstanceUId, ISaveContainerStoreModelsService saveContainerStoreModelsService);
    }
}
