/*
 * Abstract value-object base for ST variables, holding a name, storage type and data type. The
 * constructor accepts only the Boolean, Float, Real, UInt and FunctionalBlock types and a
 * non-empty name. The snapshot constructor reuses these checks, and equality compares type,
 * storage and name.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public abstract class Variable : ValueObject<Variable>
    {
        protected Variable(string name, StorageType storageType, VariableType type)
        {
            if (type != VariableType.Boolean && type != VariableType.Float &&
                type != VariableType.Real && type != VariableType.UInt &&
                type != VariableType.FunctionalBlock)
                throw new ArgumentException(nameof(type));

            // Whitespace-only names pass; only null and empty names are rejected.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            Name = name;
            StorageType = storageType;
            Type = type;
        }

        protected Variable(VariableSnapshot snapshot)
            : this(snapshot.Name, snapshot.StorageType, snapshot.Type)
        {
        }

        public string Name { get; }

        public StorageType StorageType { get; }

        public VariableType Type { get; }

        internal VariableSnapshot CreateVariableSnapshot() => new VariableSnapshot(Name, StorageType, Type);

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Type;
            yield return StorageType;
            yield return Name;
        }
    }
}
