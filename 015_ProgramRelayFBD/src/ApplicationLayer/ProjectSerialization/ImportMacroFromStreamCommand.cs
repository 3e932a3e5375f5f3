/*
 * Carries the macro stream to import. The constructor rejects a null stream.
 */
using System;
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	public sealed class ImportMacroFromStreamCommand
	{
		public Stream Macro { get; }

		public ImportMacroFromStreamCommand(Stream macro)
		{
			Macro = macro ?? throw new ArgumentNullException(nameof(macro));
		}
	}
}
