/*
 * Chains section providers into a singly linked list: SaveSections yields a node's own sections
 * and then, recursively, those of its successors, so the chain order is the output order.
 */
using System.Collections.Generic;
using Nevron.Diagram.Extensions;

namespace ProgramRelayFBD.Serialization
{
	public abstract class BaseSection
	{
		protected BaseSection _next;

		protected abstract IEnumerable<NPersistentSection> GetSections(SectionLoader loader);

		protected BaseSection(BaseSection next)
		{
			_next = next;
		}

		internal IEnumerable<NPersistentSection> SaveSections(SectionLoader loader)
		{
			foreach (NPersistentSection section in GetSections(loader))
			{
				yield return section;
			}

			if (_next == null)
			{
				yield break;
			}

			foreach (NPersistentSection section in _next.SaveSections(loader))
			{
				yield return section;
			}
		}

		/// <summary>
		/// Follows _next to the tail, where first must not be null.
		/// </summary>
		internal static BaseSection GetLast(BaseSection first)
		{
			BaseSection last = first;
			while (last._next != null)
			{
				last = last._next;
			}
			return last;
		}

		/// <summary>
		/// Replaces any existing successor and drops the rest of the chain, so appending takes
		/// GetLast first.
		/// </summary>
		internal void AddSection(BaseSection section)
		{
			_next = section;
		}
	}
}
