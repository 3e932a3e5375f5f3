/*
 * Holds a user structured-text function block as an aggregate that records domain events for its
 * own changes. It is built either fresh, with new ApiModificationId and ModificationLabel values,
 * or from a FunctionBlockSnapshot. CreateSnapshot writes the same shape back by splitting the
 * mixed Variables list into typed variables and nested block instances, each with its position.
 * Apply compares an incoming change field by field, and only when something differs does it renew
 * ApiModificationId and record a change event plus a project-modified event. The source-code and
 * nested-element setters record only a project-modified event.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST.Events;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ST
{
    /// <summary>
    /// User-defined structured-text function block. Interface changes renew ApiModificationId, which
    /// elements check to detect stale instances.
    /// </summary>
    public sealed class FunctionBlock : CalledProgramElement
    {
        /// <summary>
        /// This list is filled by Apply, ChangeSourceCode and ChangeNestedInvokedElements, and
        /// GetRecordedEvents hands it out as the list itself.
        /// </summary>
        private readonly List<DomainEvent> _recordedEvents;

        public string Name { get; private set; }
        public string SourceCode { get; private set; }
        public IReadOnlyList<FunctionBlockInput> Inputs { get; private set; }
        public IReadOnlyList<FunctionBlockOutput> Outputs { get; private set; }
        public IReadOnlyList<Variable> Variables { get; private set; }
        public Password Password { get; private set; }
        /// <summary>
        /// Callers can set this directly. The constructors take it from the password or the
        /// snapshot, and Apply sets it to true on any password change.
        /// </summary>
        public bool IsLocked { get; set; }
        /// <summary>
        /// Only Apply renews this id, when the name, pins, variables or password differ;
        /// source-code edits leave it as it is.
        /// </summary>
        public Guid ApiModificationId { get; private set; }
        /// <summary>
        /// Only ChangeModificationLabel renews this label, independently of the API id.
        /// </summary>
        public Guid ModificationLabel { get; private set; }
        public IReadOnlyCollection<Guid> NestedInvokedElements { get; private set; }
        public DateTime? CreationDateTime { get; }

        public FunctionBlock(
            Guid id,
            string name,
            string sourceCode,
            IReadOnlyList<FunctionBlockInput> inputs,
            IReadOnlyList<FunctionBlockOutput> outputs,
            IReadOnlyList<Variable> variables,
            Password password = null,
            DateTime? creationDateTime = default)
        {
            // An empty Guid is refused with ArgumentNullException.
            if (id == default)
                throw new ArgumentNullException(nameof(id));

            UniqueId = id;
            Name = name;
            SourceCode = sourceCode;
            // Null lists become empty ones, and given lists are copied, so later edits to the
            // caller's list do not reach the block.
            Inputs = inputs?.ToList() ?? new List<FunctionBlockInput>();
            Outputs = outputs?.ToList() ?? new List<FunctionBlockOutput>();
            Variables = variables?.ToList() ?? new List<Variable>();
            CreationDateTime = creationDateTime;
            ApiModificationId = Guid.NewGuid();
            ModificationLabel = Guid.NewGuid();
            NestedInvokedElements = new List<Guid>();
            _recordedEvents = new List<DomainEvent>();
            // A missing password becomes a Password built from null, and IsLocked follows whether
            // that password is defined.
            Password = password ?? new Password(null);
            IsLocked = Password.IsDefined;
        }

        public FunctionBlock(FunctionBlockSnapshot snapshot)
        {
            UniqueId = snapshot.Id;
            Name = snapshot.Name;
            SourceCode = snapshot.SourceCode;
            Inputs = snapshot.Inputs.Select(item => new FunctionBlockInput(item)).ToList();
            Outputs = snapshot.Outputs.Select(item => new FunctionBlockOutput(item)).ToList();
            // Variables and nested instances are saved apart, each with its place in the common list.
            var variables = new Variable[snapshot.VariableSnapshots.Length + snapshot.FbInstances.Length];
            // Each saved index puts its item back in place; for example, VariableIndexes [0, 2]
            // and FbInstanceIndexes [1] rebuild the order variable, instance, variable.
            for (var i = 0; i < snapshot.VariableSnapshots.Length; i++)
                variables[snapshot.VariableIndexes[i]] = new FunctionalBlockVariable(snapshot.VariableSnapshots[i]);
            for (var i = 0; i < snapshot.FbInstances.Length; i++)
                variables[snapshot.FbInstanceIndexes[i]] = new VariableAsFbInstance(snapshot.FbInstances[i]);
            Variables = variables;
            ApiModificationId = snapshot.ApiModificationId;
            ModificationLabel = snapshot.ModificationLabel;
            // A null list in the snapshot yields an empty one.
            NestedInvokedElements = snapshot.NestedInvokedElements?.ToList() ?? new List<Guid>();
            CreationDateTime = snapshot.CreationDateTime;
            _recordedEvents = new List<DomainEvent>();
            Password = snapshot.Password ?? new Password(null);
            IsLocked = snapshot.IsLocked;
        }

        internal FunctionBlockSnapshot CreateSnapshot()
        {
            // Each variable is paired with its position so the mixed order can be restored; for
            // example, [variable, instance, variable] saves indexes 0 and 2 for variables and 1
            // for instances.
            var variables = Variables.Select((item, i) => (item, i)).ToList();
            var fbVariables = variables.Where(item => item.item is FunctionalBlockVariable).ToList();
            var fbInstances = variables.Where(item => item.item is VariableAsFbInstance).ToList();
            return new FunctionBlockSnapshot(
                UniqueId,
                Inputs.Select(item => item.CreateSnapshot()).ToArray(),
                Outputs.Select(item => item.CreateSnapshot()).ToArray(),
                Name,
                Password,
                IsLocked,
                SourceCode,
                ApiModificationId,
                fbVariables.Select(item => ((FunctionalBlockVariable)item.item).CreateSnapshot()),
                fbVariables.Select(item => item.i),
                fbInstances.Select(item => ((VariableAsFbInstance)item.item).CreateSnapshot()),
                fbInstances.Select(item => item.i),
                ModificationLabel,
                NestedInvokedElements,
                CreationDateTime);
        }

        /// <summary>
        /// Template of an instance of the block: its variables in their order.
        /// </summary>
        internal FunctionalBlockTemplate CreateTemplate()
        {
            return new FunctionalBlockTemplate(FB.SYSTEM_RESERVED, Name, Variables.Select(item =>
            {
                // Typed variables build their own template, and nested instances become private
                // FunctionalBlock-typed slots under their own name. Any other Variable kind
                // throws.
                switch (item)
                {
                    case FunctionalBlockVariable variableByType:
                        return variableByType.CreateVariableTemplate();

                    case VariableAsFbInstance variableByFb:
                        return new VariableTemplate(variableByFb.Name, VariableType.FunctionalBlock, StorageType.Private, null);

                    default:
                        throw new NotSupportedException();
                }
            }));
        }

        internal IEnumerable<DomainEvent> GetRecordedEvents()
        {
            return _recordedEvents;
        }

        public void Apply(FunctionBlockChangedEvent ev)
        {
            var hasChanges = false;

            // The name is compared with the invariant culture, while the source code is compared
            // ordinally.
            if (!string.Equals(Name, ev.Name, StringComparison.InvariantCulture))
            {
                Name = ev.Name;
                hasChanges = true;
            }

            // Pin and variable lists are compared element by element in order, using their
            // elements' equality.
            if (!Inputs.SequenceEqual(ev.Inputs))
            {
                Inputs = ev.Inputs.ToList();
                hasChanges = true;
            }

            if (!Outputs.SequenceEqual(ev.Outputs))
            {
                Outputs = ev.Outputs.ToList();
                hasChanges = true;
            }

            if (!Variables.SequenceEqual(ev.Variables))
            {
                Variables = ev.Variables.ToList();
                hasChanges = true;
            }

            // Any password change also locks the block, whatever the new password is.
            if (Password != ev.Password)
            {
                Password = ev.Password;
                IsLocked = true;
                hasChanges = true;
            }

            // When nothing differs, no event is recorded and ApiModificationId stays the same.
            if (!hasChanges)
                return;

            ApiModificationId = Guid.NewGuid();
            // The recorded event carries the block's state after the change, not the incoming
            // event object.
            _recordedEvents.Add(new FunctionBlockChangedEvent(UniqueId, Name, Inputs, Outputs, Variables, Password));
            _recordedEvents.Add(new ProjectModifiedEvent());
        }

        /// <summary>
        /// False when the text is the same, letter case included.
        /// </summary>
        internal bool ChangeSourceCode(string sourceCode)
        {
            if (string.Equals(SourceCode, sourceCode, StringComparison.Ordinal))
                return false;

            SourceCode = sourceCode;
            _recordedEvents.Add(new ProjectModifiedEvent());
            return true;
        }

        internal void ChangeModificationLabel()
        {
            ModificationLabel = Guid.NewGuid();
        }

        internal void ChangeNestedInvokedElements(IReadOnlyCollection<Guid> newValue)
        {
            // The same ids in the same order count as no change; a reordered list is stored and
            // recorded.
            if (NestedInvokedElements.SequenceEqual(newValue))
                return;

            // The caller's collection is kept as given, without a copy.
            NestedInvokedElements = newValue;
            _recordedEvents.Add(new ProjectModifiedEvent());
        }
    }
}
