namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate
{
    using System;
    using System.Linq;

    /// <summary>
    /// Версия прошивки из чисел, разделенных точками, например 1.20.3. В карте версий часть
    /// версии может быть задана звездочкой: такая версия подходит для сравнения строкой, но не
    /// переводится в <see cref="System.Version"/>.
    /// </summary>
    public sealed class FirmwareVersion : IEquatable<FirmwareVersion>
    {
        private const string Asterisk = "*";

        private readonly string[] _parts;

        private FirmwareVersion(string[] parts)
        {
            _parts = parts;
        }

        public bool ContainsAsterisk => _parts.Contains(Asterisk);

        /// <summary>
        /// Разбирает текст версии; концевые нули и пробелы, которые оставляет чтение регистров,
        /// отбрасываются. Звездочка допускается только при <paramref name="allowAsterisk"/>.
        /// </summary>
        public static FirmwareVersion FromString(string text, bool allowAsterisk = true)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            var parts = text.Trim('\0', ' ', '\t', '\r', '\n').Split('.');
            foreach (var part in parts)
            {
                if (part == Asterisk && allowAsterisk)
                    continue;
                if (part.Length == 0 || !part.All(char.IsDigit))
                    throw new FormatException(text);
            }

            return new FirmwareVersion(parts);
        }

        public Version ToVersion()
        {
            if (ContainsAsterisk)
                throw new FirmwareVersionContainsAsteriskException(ToString());

            var numbers = _parts.Select(int.Parse).ToArray();
            switch (numbers.Length)
            {
                case 1: return new Version(numbers[0], 0);
                case 2: return new Version(numbers[0], numbers[1]);
                case 3: return new Version(numbers[0], numbers[1], numbers[2]);
                default: return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
        }

        public bool Equals(FirmwareVersion other)
        {
            // Части сравниваются как числа, так что 1.02 равна 1.2.
            return other != null && _parts.Select(Normalize).SequenceEqual(other._parts.Select(Normalize));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FirmwareVersion);
        }

        public override int GetHashCode()
        {
            return string.Join(".", _parts.Select(Normalize)).GetHashCode();
        }

        private static string Normalize(string part)
        {
            return part == Asterisk ? part : int.Parse(part).ToString();
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }
    }
}
