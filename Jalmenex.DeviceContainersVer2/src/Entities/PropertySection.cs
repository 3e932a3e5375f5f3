using System;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// PROPERTY section: the type of the parameters that refer to it (TYPE, SIZE, MAPPING), their
    /// access (READ, WRITE, OPERATIVE) and the FULL value that tells such sections apart.
    /// </summary>
    public sealed class PropertySection
    {
        private const string Yes = "YES";

        public PropertySection(DescriptionItem propertyNode)
        {
            PropertyNode = propertyNode ?? throw new ArgumentNullException(nameof(propertyNode));
            if (!string.Equals(propertyNode.Tag, "PROPERTY", StringComparison.Ordinal))
            {
                throw new ArgumentException(nameof(propertyNode));
            }
        }

        public DescriptionItem PropertyNode { get; }

        public string TypeName => PropertyNode.GetPropertyValue("TYPE") ?? throw new InvalidOperationException(PropertyNode.OpeningAttributes);

        public int TypeSize => (PropertyNode.GetPropertyValue("SIZE") ?? throw new InvalidOperationException(PropertyNode.OpeningAttributes)).ParseWithHexRecognitionAsInt();

        public MappingTypeEnum MappingType
        {
            get
            {
                var mapping = PropertyNode.GetPropertyValue("MAPPING");
                return mapping == null ? MappingTypeEnum.None : (MappingTypeEnum)mapping.ParseWithHexRecognitionAsInt();
            }
        }

        /// <summary>
        /// True for the parameters that the program writes to, the inputs of the device.
        /// </summary>
        public static bool IsInputParameter(DescriptionItem propertyNode)
        {
            if (propertyNode == null)
            {
                throw new ArgumentNullException(nameof(propertyNode));
            }

            return string.Equals(propertyNode.GetPropertyValue("WRITE"), Yes, StringComparison.OrdinalIgnoreCase);
        }

        public PropertySection SetFullValue(string fullValue)
        {
            PropertyNode.SetPropertyValue("FULL", fullValue);
            return this;
        }
    }
}
