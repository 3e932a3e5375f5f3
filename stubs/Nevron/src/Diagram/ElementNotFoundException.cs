// Stands in for Nevron.Diagram's ElementNotFoundException: a view was asked for an element that
// its document does not hold.
using System;

namespace Nevron.Diagram
{
	public class ElementNotFoundException : Exception
	{
		public ElementNotFoundException(Guid uniqueId)
			: base(uniqueId.ToString())
		{
			UniqueId = uniqueId;
		}

		public Guid UniqueId { get; }
	}
}
