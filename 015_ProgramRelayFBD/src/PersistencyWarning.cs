/*
 * Pairs a warning text with the element it concerns. Equality and hashing use only the text, so
 * two warnings with the same text on different elements count as equal, for example inside a hash
 * set.
 */
using System;

namespace ProgramRelayFBD {
	internal sealed class PersistencyWarning {
		private readonly string warning;
		private readonly Element element;
		public Element Element { get { return this.element; } }
		public string Warning { get { return this.warning; } }

		internal PersistencyWarning(string warning, Element element) {
			this.warning = warning;
			this.element = element;
		}

		public override int GetHashCode() { return this.warning.GetHashCode(); }

		public override bool Equals(object obj) {
			PersistencyWarning other = obj as PersistencyWarning;
			if (other == null)
				return false;

			return string.Equals(other.warning, this.warning);
		}

		public override string ToString() { return this.warning; }
	}
}
