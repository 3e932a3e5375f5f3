/*
 * A drawing document that writes a schema version next to its serialized data. When deserialized
 * it reads that version back; version 1 needs no extra fields.
 */
namespace ProgramRelayFBD
{
    using Nevron.Diagram;
    using Nevron.GraphicsCore;
    using System.Runtime.Serialization;

    internal class ScreenDocument : NDrawingDocument
    {
        private const uint versionScheme = 1;

        protected ScreenDocument(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // SerializationInfo throws if "VersionSchema" is absent. A version other than 1
            // matches no case and is accepted without change.
            uint version = info.GetUInt32("VersionSchema");
            switch (version)
            {
                case versionScheme:
                    {
                    }
                    break;
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("VersionSchema", versionScheme);
        }
    }
}
