using System;
using System.Collections.Generic;
using System.Text;
using Jalmenex.ExternalInterfaces;
using TransportLevel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Параметр прибора, который читается и пишется по имени: тип значения, индекс для
    /// параметров с несколькими значениями (каналы, выходы) и значение в виде строки.
    /// </summary>
    [Serializable]
    public class Parameter : IParameter, ICloneable
    {
        private KeyValuePair<string, int>[] _values = new KeyValuePair<string, int>[0];

        public Parameter()
        {
            Index = -1;
        }

        public Parameter(string name, Type type) : this(name, type, -1, null, false)
        {
        }

        public Parameter(string name, Type type, string description) : this(name, type, -1, description, false)
        {
        }

        public Parameter(string name, Type type, int index) : this(name, type, index, null, false)
        {
        }

        public Parameter(string name, Type type, int index, string description) : this(name, type, index, description, false)
        {
        }

        public Parameter(string name, Type type, int index, string description, bool readOnly)
        {
            Name = name;
            Type = type;
            Index = index;
            Description = description;
            ReadOnly = readOnly;
        }

        public string Name { get; }

        /// <summary>
        /// Тип значения; у параметра, значения которого заданы списком, типа нет.
        /// </summary>
        public Type Type { get; set; }

        public Type TypeParameter => Type;

        /// <summary>
        /// Индекс значения; -1 у параметра с одним значением.
        /// </summary>
        public int Index { get; }

        public bool HasIndex => Index >= 0;

        public string Description { get; }

        public bool ReadOnly { get; }

        /// <summary>
        /// Команда прибору: значения у нее нет, ее можно только записать.
        /// </summary>
        public bool WriteOnly => Type == typeof(void);

        public string Value { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// Свертка имени, по которой прибор находит параметр.
        /// </summary>
        public ushort HashCode => LoaderProtocol.Crc16(Encoding.ASCII.GetBytes(Name ?? string.Empty));

        /// <summary>
        /// Значения, заданные списком: текст и число, которое пишется в прибор.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, int>> Values => _values;

        public void SetValues(KeyValuePair<string, int>[] values)
        {
            _values = values ?? new KeyValuePair<string, int>[0];
        }

        public object Clone() => MemberwiseClone();

        public override string ToString() => HasIndex ? $"{Name}[{Index}]" : Name;
    }
}
