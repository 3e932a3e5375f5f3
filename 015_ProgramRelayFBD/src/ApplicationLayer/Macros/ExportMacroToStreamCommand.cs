/*
 * Immutable command that bundles the target stream, the macro and its screenshot for an export.
 * The constructor throws ArgumentNullException for any null argument.
 */
using System;
using System.Drawing;
using System.IO;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
	public class ExportMacroToStreamCommand
	{
		public Stream Stream { get; }
		public Macro Macro { get; }
		public Image Screenshot { get; }

		public ExportMacroToStreamCommand(Stream stream, Macro macro, Image screenshot)
		{
			Stream = stream ?? throw new ArgumentNullException(nameof(stream));
			Macro = macro ?? throw new ArgumentNullException(nameof(macro));
			Screenshot = screenshot ?? throw new ArgumentNullException(nameof(screenshot));
		}
	}
}
