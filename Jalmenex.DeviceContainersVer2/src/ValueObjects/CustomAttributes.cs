using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DomainTemplates;

namespace Jalmenex.DeviceContainersVer2.ValueObjects
{
    /// <summary>
    /// Flags of a container parameter that the device keeps in its descriptor: hidden, read-only
    /// over the network, archived. Written as a hexadecimal number.
    /// </summary>
    public sealed class CustomAttributes : ValueObject<CustomAttributes>
    {
        public static readonly CustomAttributes None = new CustomAttributes(0);
        public static readonly CustomAttributes Invisible = new CustomAttributes(0x01);
        public static readonly CustomAttributes ReadOnlyByNetwork = new CustomAttributes(0x02);
        public static readonly CustomAttributes Archivable = new CustomAttributes(0x04);

        private CustomAttributes(int flags)
        {
            Flags = flags;
        }

        public int Flags { get; }

        /// <summary>
        /// All the given flags together; no flags give <see cref="None"/>.
        /// </summary>
        public static CustomAttributes Join(IEnumerable<CustomAttributes> attributes)
        {
            if (attributes == null)
            {
                throw new ArgumentNullException(nameof(attributes));
            }

            return new CustomAttributes(attributes.Aggregate(0, (flags, item) => flags | item.Flags));
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Flags;
        }

        public override string ToString()
        {
            return "0x" + Flags.ToString("X2", CultureInfo.InvariantCulture);
        }
    }
}
