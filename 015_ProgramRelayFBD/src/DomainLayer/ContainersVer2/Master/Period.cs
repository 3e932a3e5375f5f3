/*
 * Immutable period setting that is either enabled with a non-negative value or disabled. Equality
 * compares both the flag and the value, and a disabled period always keeps Value 0.
 */
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
	public sealed class Period: ValueObject<Period>
	{
		public int Value { get; private init; }

		public bool Enabled { get; private init; }

		internal static Period FromValue(int value)
		{
			// Zero counts as enabled; FromValue(-1) gives Enabled=false with Value 0, the same as
			// AsDisabled().
			if (value >= 0)
			{
				return new Period
				{
					Enabled = true,
					Value = value
				};
			}
			return new Period
			{
				Enabled = false,
			};
		}

		internal static Period AsDisabled()
		{
			return new Period
			{
				Enabled = false,
			};
		}

		protected override IEnumerable<object> GetEqualityAttributes()
		{
			yield return Enabled;
			yield return Value;
		}

		public override string ToString()
		{
			return $"{nameof(Period)} [{nameof(Enabled)}={Enabled}, {nameof(Value)}={Value}]";
		}
	}
}
