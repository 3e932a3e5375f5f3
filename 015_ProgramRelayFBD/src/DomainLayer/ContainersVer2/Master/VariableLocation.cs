/*
 * Immutable value object naming where a variable lives: a storage kind plus a non-negative offset.
 * It is built through factories from a BaseVariable or from a raw input or output offset, and
 * equality compares both parts.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	public sealed class VariableLocation : ValueObject<VariableLocation>
	{
		public StorageType Storage { get; }
		public int Offset { get; }

		/// <summary>
		/// A negative offset throws, and StorageType.NotDefined throws ArgumentException whose
		/// message is the parameter name.
		/// </summary>
		private VariableLocation(int offset, StorageType storage)
		{
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(offset));
			}

			if (storage == StorageType.NotDefined)
			{
				throw new ArgumentException(nameof(storage));
			}
			Storage = storage;
			Offset = offset;
		}

		internal static VariableLocation FromVariable(BaseVariable variable)
		{
			// Uses the variable's Address as the offset and its template's storage type, so both
			// pass the same checks.
			return new VariableLocation(variable.Address, variable.Template.StorageType);
		}

		internal static VariableLocation FromOutputOffset(int offset)
		{
			return new VariableLocation(offset, StorageType.Output);
		}

		internal static VariableLocation FromInputOffset(int offset)
		{
			return new VariableLocation(offset, StorageType.Input);
		}

		protected override IEnumerable<object> GetEqualityAttributes()
		{
			yield return Offset;
			yield return Storage;
		}

		public override string ToString()
		{
			return $"{nameof(this.Offset)}={Offset}, {nameof(this.Storage)}={Storage}";
		}
	}
}
