/*
 * Sequence of Guids with value equality: two paths are equal when their Guids match in the same
 * order, and the hash combines them in that order. Custom serialization keeps the shared Empty
 * instance unique: serializing it writes only a helper type whose GetRealObject returns the
 * existing Empty, while any other path writes its list under the "Value" key and is rebuilt by the
 * private constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ProgramRelayFBD.DomainLayer
{
	[Serializable]
	public sealed class NestedElementPath : ISerializable
	{
		private readonly List<Guid> _value;

		[NonSerialized]
		private static readonly NestedElementPath _empty = new NestedElementPath(Enumerable.Empty<Guid>());

		public static NestedElementPath Empty
		{
			get
			{
				return _empty;
			}
		}

		public NestedElementPath(IEnumerable<Guid> value)
		{
			_value = value.ToList();
		}

		public IEnumerable<Guid> GetValue()
		{
			return _value;
		}

		public override bool Equals(object obj)
		{
			NestedElementPath other = obj as NestedElementPath;

			return other != null && _value.SequenceEqual(other._value);
		}

		public override int GetHashCode()
		{
			int hash = 17;
			foreach (Guid item in _value)
			{
				// Example: for one Guid g the hash is 17 * 31 + g.GetHashCode(); because each step
				// multiplies the running value, the order of the Guids affects the result.
				hash = hash * 31 + item.GetHashCode();
			}

			return hash;
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		private NestedElementPath(SerializationInfo info, StreamingContext context)
		{
			_value = (List<Guid>)info.GetValue("Value", typeof(List<Guid>));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// This is a reference check, not Equals, so a different path with no Guids is
			// serialized normally and comes back as a new instance, not as Empty.
			if (ReferenceEquals(this, _empty))
			{
				info.SetType(typeof(EmptyNestedElementPathHelper));
			}
			else
			{
				info.AddValue("Value", _value);
			}
		}

		[Serializable]
		private sealed class EmptyNestedElementPathHelper : IObjectReference
		{
			public object GetRealObject(StreamingContext context)
			{
				return _empty;
			}
		}

		public bool IsValueEmpty()
		{
			return _value.Count == 0;
		}

		public int GetPathLength()
		{
			// The null-conditional lets this return 0 when the list is absent.
			return _value?.Count ?? 0;
		}

		public bool HasSameParentGuid(NestedElementPath path)
		{
			// Paths match only when both are non-empty and have the same length, and then only the
			// first Guid is compared: [a,b] and [a,c] match, [a] and [a,b] do not.
			if (_value == null || path._value == null || _value.Count == 0 || _value.Count != path._value.Count)
			{
				return false;
			}

			return _value.First().Equals(path._value.First());
		}
	}
}
