/*
 * Converts a macro file into a template file. It reads every macro from the source, takes the
 * first one as the owner, and writes it out as a template together with the remaining macros.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProgramRelayFBD.Macroes;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer
{
	public class OldMacroConverter : IOldComponentConverter
	{
		private readonly IMacroInstanceFileRepository _repository;

		public OldMacroConverter(IMacroInstanceFileRepository repository)
		{
			_repository = repository;
		}

		public void Convert(string sourceFileName, string targetFileName)
		{
			Macro oldMacro;
			List<Macro> macroes;
			using (var fs = new FileStream(sourceFileName, FileMode.Open))
			{
				macroes = _repository.LoadOwnerMacroWithChildren(fs).ToList();

				// The first loaded macro is treated as the owner. If the source yields no macros,
				// First throws InvalidOperationException.
				oldMacro = macroes.First();
			}

			// The source stream is already closed when this opens. FileMode.Create truncates any
			// existing target.
			using (var fs = new FileStream(targetFileName, FileMode.Create))
			{
				var all = macroes.Where(m => !ReferenceEquals(m, oldMacro));
				oldMacro.SaveMacroAsTemplate(fs, all);
			}
		}
	}
}
