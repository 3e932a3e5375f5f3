/*
 * Event data that carries a Guid and a Macroes.TemplateStream; both are set by the constructor and
 * exposed through read-only properties.
 */
using System;

namespace ProgramRelayFBD
{
	public class ListMacroesChangedEventArgs:EventArgs
	{
		private Guid guid = Guid.Empty;
		private Macroes.TemplateStream stream = null;

		public Macroes.TemplateStream Template
		{
			get
			{
				return stream;
			}
		}

		public Guid UniqueId
		{
			get
			{
				return guid;
			}
		}
			
		public ListMacroesChangedEventArgs(Guid uniqueId, Macroes.TemplateStream stream)
		{
			this.guid = uniqueId;
			this.stream = stream;
		}
	}
}
