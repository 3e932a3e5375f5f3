/*
 * Treats two Macro objects as equal when their UniqueId values match, so hashed collections using
 * the shared instance key macros by id rather than by reference.
 */
using System.Collections.Generic;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.Helper
{
	internal sealed class MacroComparer : EqualityComparer<Macro>
	{
		private static readonly MacroComparer _instance = new MacroComparer();

		internal static MacroComparer Instance
		{
			get { return _instance; }
		}

		public override bool Equals(Macro x, Macro y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}

			if (x == null || y == null)
				return false;
			return x.UniqueId == y.UniqueId;
		}

		public override int GetHashCode(Macro obj)
		{
			if (obj != null) return obj.UniqueId.GetHashCode();
			// A null macro hashes to 0, in line with Equals, where two nulls are equal through the
			// reference check.
			return 0;
		}
	}
}
