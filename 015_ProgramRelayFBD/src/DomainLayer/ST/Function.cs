/*
 * Domain entity for a user ST function: its inputs, output, name, source code, password and the
 * functions it calls. It is built either from explicit values or from a FunctionSnapshot, and
 * CreateSnapshot turns it back into one. Apply and the Change methods update state only on a real
 * difference and record domain events in a list that GetRecordedEvents returns as is. Nothing in
 * this class clears that list.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class Function : CalledProgramElement
    {
        private IReadOnlyList<Input> _inputs;
        private readonly List<DomainEvent> _recordedEvents;

        public FunctionOutput Output { get; private set; }
        public string Name { get; private set; }
        public Password Password { get; private set; }
        public bool IsLocked { get; set; }
        public string SourceCode { get; private set; }
        /// <summary>
        /// Replaced with a new Guid whenever Apply changes the name, inputs, output or password.
        /// The value constructor does not set it.
        /// </summary>
        public Guid ApiModificationId { get; private set; }
        public Guid ModificationLabel { get; private set; }
        public IReadOnlyCollection<Guid> NestedInvokedFunctions { get; private set; }
        public DateTime? CreationDateTime { get; }

        internal Function(
            Guid id,
            IReadOnlyList<Input> inputs,
            FunctionOutput output,
            string name,
            string sourceCode,
            Password password = null,
            DateTime? creationDateTime = default,
            Guid modificationLabel = default,
            IEnumerable<Guid> nestedInvokedFunctions = null)
        {
            if (id == default)
                throw new ArgumentNullException(nameof(id));
            if (output == null)
                throw new ArgumentNullException(nameof(output));

            _inputs = inputs;
            UniqueId = id;
            Output = output;
            Name = name;
            SourceCode = sourceCode;
            CreationDateTime = creationDateTime;
            // An unset label is replaced by a new Guid, so every function built this way gets a
            // label.
            ModificationLabel = modificationLabel == default ? Guid.NewGuid() : modificationLabel;
            NestedInvokedFunctions = nestedInvokedFunctions?.ToList() ?? new List<Guid>();
            _recordedEvents = new List<DomainEvent>();
            // A null password becomes new Password(null), and the function starts locked only when
            // that password is defined.
            Password = password ?? new Password(null);
            IsLocked = Password.IsDefined;
        }

        /// <summary>
        /// Restores state as stored, including IsLocked and ApiModificationId, without the defaults
        /// the other constructor applies.
        /// </summary>
        internal Function(FunctionSnapshot snapshot)
        {
            UniqueId = snapshot.Id;
            _inputs = snapshot.Inputs.Select(item => new Input(item)).ToList();
            Output = new FunctionOutput(snapshot.Output);
            Name = snapshot.Name;
            SourceCode = snapshot.SourceCode;
            ApiModificationId = snapshot.ApiModificationId;
            ModificationLabel = snapshot.ModificationLabel;
            NestedInvokedFunctions = snapshot.NestedInvokedFunctions.ToList();
            CreationDateTime = snapshot.CreationDateTime;
            _recordedEvents = new List<DomainEvent>();
            Password = snapshot.Password;
            IsLocked = snapshot.IsLocked;
        }

        internal FunctionSnapshot CreateSnapshot()
        {
            return new FunctionSnapshot(
                UniqueId,
                _inputs.Select(item => item.CreateSnapshot()).ToArray(),
                Output.CreateSnapshot(),
                Name,
                SourceCode,
                ApiModificationId,
                ModificationLabel,
                NestedInvokedFunctions,
                CreationDateTime,
                Password,
                IsLocked);
        }

        internal IEnumerable<DomainEvent> GetRecordedEvents()
        {
            return _recordedEvents;
        }

        public IEnumerable<Input> GetInputs()
        {
            return _inputs;
        }

        public void Apply(FunctionChanged ev)
        {
            // Bit flags record what changed: 1 name, 2 inputs, 4 output, 8 password. For example,
            // a new name and a new output give 5, which issues a new ApiModificationId and records
            // FunctionChanged followed by ProjectModifiedEvent. With 0, nothing is recorded.
            int hasChanges = 0;

            if (!string.Equals(Name, ev.Name, StringComparison.InvariantCulture))
            {
                Name = ev.Name;
                hasChanges |= 1;
            }

            // SequenceEqual is order-sensitive, so reordered inputs count as a change.
            if (!_inputs.SequenceEqual(ev.Inputs))
            {
                _inputs = ev.Inputs.ToList();
                hasChanges |= 2;
            }

            if (!Equals(Output, ev.Output))
            {
                Output = ev.Output;
                hasChanges |= 4;
            }

            if (Password != ev.Password)
            {
                Password = ev.Password;
                // Any password change locks the function, even if it was unlocked before.
                IsLocked = true;
                hasChanges |= 8;
            }

            if ((hasChanges & 15) != 0)
            {
                ApiModificationId = Guid.NewGuid();

                _recordedEvents.Add(new FunctionChanged(UniqueId, Name, _inputs, Output, Password));
            }

            if (hasChanges != 0)
            {
                _recordedEvents.Add(new ProjectModifiedEvent());
            }
        }

        internal void ChangeSourceCode(string sourceCode)
        {
            // The comparison is ordinal, so a change of letter case alone counts as new source.
            // Source edits record ProjectModifiedEvent but leave ApiModificationId unchanged.
            if (string.Equals(SourceCode, sourceCode, StringComparison.Ordinal))
                return;

            SourceCode = sourceCode;

            _recordedEvents.Add(new ProjectModifiedEvent());
        }

        internal void ChangeModificationLabel()
        {
            // Runs unconditionally and records no event.
            ModificationLabel = Guid.NewGuid();
        }

        internal void ChangeNestedInvokedFunctions(IReadOnlyCollection<Guid> newValue)
        {
            // The comparison is order-sensitive, and the new collection is stored as given, not
            // copied.
            if (NestedInvokedFunctions.SequenceEqual(newValue))
                return;

            NestedInvokedFunctions = newValue;
            _recordedEvents.Add(new ProjectModifiedEvent());
        }
    }
}
