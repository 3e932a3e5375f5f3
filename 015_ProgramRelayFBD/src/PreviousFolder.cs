/*
 * A master element that only records a parent element. Listing or adding children throws
 * NotSupportedException, and Clone returns this same instance rather than a copy.
 */
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
	internal class PreviousFolder : BaseMasterElement {
		private readonly BaseMasterElement _parent;

		internal BaseMasterElement Parent { get { return this._parent; } }

	    public PreviousFolder(BaseMasterElement parent) {
			this._parent = parent;
		}
	    public override IEnumerable<NMaster> GetChildElements() { throw new System.NotSupportedException(); }
	    public override void AddChildElement(NMaster master) { throw new System.NotSupportedException(); }
	    public override object Clone() => this;
	}
}
