/*
 * Supplies one shared placeholder macro document with an empty name, empty ids and no active-layer
 * nodes. Serializing it stores only a helper type, whose GetRealObject returns the shared instance
 * on deserialization, so a round trip yields the same object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class UnInitializedMacro : IMacroDocument, ISerializable
    {
        /// <summary>
        /// Private, so Instance is the only source of this object.
        /// </summary>
        private UnInitializedMacro() {
            _name = string.Empty;
            _uniqueId = _lastUpdatingId = Guid.Empty;
        }

        private readonly string _name;
        private readonly Guid _uniqueId;
        private readonly Guid _lastUpdatingId;

        /// <summary>
        /// Built once at type initialization; every Instance call returns this same object.
        /// </summary>
        private static readonly IMacroDocument _instance = new UnInitializedMacro();

        public static IMacroDocument Instance
        {
            get { return _instance; }
        }

        public Guid UniqueId
        {
            get { return _uniqueId; }
        }

        public string DocumentName
        {
            get { return _name; }
        }

        public Guid IdLastUpdating
        {
            get { return _lastUpdatingId; }
        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            // Yields nothing, so callers iterating the nodes see an empty sequence.
            yield break;
        }

        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes no fields; deserialization constructs the helper type instead of this class.
            info.SetType(typeof(SingletonSerializationHelper));
        }

        [Serializable]
        [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
        [SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
        internal sealed class SingletonSerializationHelper : IObjectReference
        {
            public Object GetRealObject(StreamingContext context)
            {
                // Swaps the deserialized helper for the existing shared instance.
                return UnInitializedMacro._instance;
            }
        }

    }
}
