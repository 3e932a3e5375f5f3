using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandProcessor;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.Serialization
{
	/// <summary>
	/// Reads and writes the sections of a project or macro file.
	/// </summary>
	public partial class SectionLoader
	{
		private readonly IMacroTemplateRepository _macroTemplateRepo;

		public SectionLoader(IFormView mainForm, IFunctionRepository stFunctionRepository,
			IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IDeviceTargetRepository deviceTargetRepo,
			ICommandProcessor stContextProcessor, IContainerTemplateRepository containerTemplateRepository,
			IMacroTemplateRepository macroTemplateRepo, IDrawingDocumentRepository drawingDocumentRepo)
		{
			MainForm = mainForm;
			_macroTemplateRepo = macroTemplateRepo;
		}

		/// <summary>
		/// Главное окно, настройки которого пишут секции.
		/// </summary>
		internal IFormView MainForm { get; }

		/// <summary>
		/// Одна секция "Macroes" на шаблон макроса проекта: сжатый шаблон, как его читает
		/// MacroSection.
		/// </summary>
		internal IEnumerable<NPersistentSection> CreateMacroPersistentSection()
		{
			return _macroTemplateRepo.LoadAll()
				.Select(template => new NPersistentSection(Macro.ChildSectionName, new MemoryStream(template.Stream)))
				.ToList();
		}
	}
}
