/*
 * Immutable carrier of a function's full state: identifiers, inputs, output, name, source text,
 * nested invoked function ids, creation time, password and lock flag. Everything is set once in
 * the constructor and exposed through get-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class FunctionSnapshot
    {
        public FunctionSnapshot(Guid id, IReadOnlyCollection<InputSnapshot> inputs, FunctionOutputSnapshot output, string name,
            string sourceCode, Guid apiModificationId, Guid modificationLabel, IReadOnlyCollection<Guid> nestedInvokedFunctions,
            DateTime? creationDateTime, Password password, bool isLocked)
        {
            // An empty Guid label is rejected before any property is set; Id and ApiModificationId
            // get no such check and may be empty.
            if (modificationLabel == default)
                throw new ArgumentNullException(nameof(modificationLabel));

            Id = id;
            // Inputs are copied into a new array, so a null inputs collection throws here, while
            // NestedInvokedFunctions keeps the reference it was given after its null check.
            Inputs = inputs.ToArray();
            Output = output;
            Name = name;
            SourceCode = sourceCode;
            ApiModificationId = apiModificationId;
            ModificationLabel = modificationLabel;
            NestedInvokedFunctions = nestedInvokedFunctions ?? throw new ArgumentNullException(nameof(nestedInvokedFunctions));
            CreationDateTime = creationDateTime;
            Password = password;
            IsLocked = isLocked;
        }

        public Guid Id { get; }

        public InputSnapshot[] Inputs { get; }

        public FunctionOutputSnapshot Output { get; }

        public string Name { get; }

        public string SourceCode { get; }

        public Password Password { get; }

        public bool IsLocked { get; }

        public Guid ApiModificationId { get; }

        public Guid ModificationLabel { get; }

        public IReadOnlyCollection<Guid> NestedInvokedFunctions { get; }

        public DateTime? CreationDateTime { get; }
    }
}
