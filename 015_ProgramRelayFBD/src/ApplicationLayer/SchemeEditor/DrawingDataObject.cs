/*
 * Holds an immutable, serializable snapshot of a drawing: document text, function and function
 * block data, element and variable GUIDs, application version and the source document id. The
 * constructor copies each sequence into an array, so later changes to the caller's collections
 * leave the object unchanged, and passing a null sequence throws from ToArray.
 */
using ProgramRelayFBD.ApplicationLayer.Importing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    [Serializable]
    public class DrawingDataObject
    {
        public Guid DocumentUniqueId { get; }
        public string Document { get; }
        public ImportingStComponentData[] FunctionsData { get; }
        public ImportingStComponentData[] FunctionBlocksData { get; }
        public Guid[] ElementGuids { get; }
        public Guid[] VariableGuids { get; }
        public string ApplicationVersion { get; }
        /// <summary>
        /// Connected elements are stored as separate key and value arrays, and the constructor does
        /// not check that their lengths match.
        /// </summary>
        public Guid[] ConnectedElementsGuidsKeys { get; }
        public Guid[] ConnectedElementsGuidsValues { get; }

        public DrawingDataObject(
            string document,
            IEnumerable<ImportingStComponentData> functionsData,
            IEnumerable<ImportingStComponentData> functionBlocksData,
            IEnumerable<Guid> elementGuids,
            IEnumerable<Guid> variableGuids,
            string applicationVersion,
            Guid documentUniqueId,
            IEnumerable<Guid> connectedElementsGuidsKeys,
            IEnumerable<Guid> connectedElementsGuidsValues)
        {
            Document = document;
            FunctionsData = functionsData.ToArray();
            FunctionBlocksData = functionBlocksData.ToArray();
            ElementGuids = elementGuids.ToArray();
            VariableGuids = variableGuids.ToArray();
            ApplicationVersion = applicationVersion;
            DocumentUniqueId = documentUniqueId;
            ConnectedElementsGuidsKeys = connectedElementsGuidsKeys.ToArray();
            ConnectedElementsGuidsValues = connectedElementsGuidsValues.ToArray();
        }
    }
}
