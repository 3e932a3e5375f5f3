/*
 * Placeholder descriptor that stands in a field while a saved reference to a variable still waits
 * to be resolved. Every member throws InvalidOperationException, so any read of the placeholder,
 * even IsEmpty or UniqueId, fails until it is replaced.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain
{
	/// <summary>
	/// It keeps no state, so any two instances act the same.
	/// </summary>
	internal sealed class NotResolvedVariableDescriptor : IVariableDescriptor, IVariableStorage
	{
		public IRealVariable GetVariable(ProgramCode program)
		{
			throw new InvalidOperationException();
		}

		public string NameVariable => throw new InvalidOperationException();

		public Guid UniqueId { get => throw new InvalidOperationException(); }

		public Guid OwnerUniqueId { get => throw new InvalidOperationException(); }

		public VariableType TypeVariable => throw new InvalidOperationException();

		public bool IsEmpty => throw new InvalidOperationException();

		public bool IsUsedInProject => throw new InvalidOperationException();

		public void AddVariableReference(BaseReferenceToVariableDescriptor referenceToVariableDescriptor) => throw new InvalidOperationException();

		public int RemoveExternalReference(object target) => throw new InvalidOperationException();

		public void RemoveVariableReferenceByPropertyName(object target, string propertyName) => throw new InvalidOperationException();

		public void RemoveAllVariableReferences(object target) => throw new InvalidOperationException();

		public void RemoveVariableReference(BaseReferenceToVariableDescriptor reference) => throw new InvalidOperationException();

		public IEnumerable<BaseReferenceToVariableDescriptor> GetReferences() => throw new InvalidOperationException();

		public BaseReferenceToVariableDescriptor FindReferenceByTarget(object target) => throw new InvalidOperationException();
	}
}
