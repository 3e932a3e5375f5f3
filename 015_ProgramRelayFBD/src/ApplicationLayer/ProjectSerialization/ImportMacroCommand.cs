using System;
using CommandProcessor;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	/// <summary>
	/// Команда на импорт представления макроса.
	/// </summary>
	public sealed class ImportMacroCommand
	{
		/// <summary>
		/// Имя файла-источника
		/// </summary>
		public string SourceFileName { get; }

		/// <summary>
		/// Имя файла назначения
		/// </summary>
		public string DestinationFileName { get; }

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="fileName">Полный путь до файла макроса, что из библиотеки(или из проекта).</param>
		/// <param name="destinationFileName"> полный путь выходного файла в каталоге текущего проекта</param>
		public ImportMacroCommand(string fileName, string destinationFileName)
		{
			// Blank or whitespace-only paths are rejected up front, both reported as null
			// arguments.
			if (string.IsNullOrWhiteSpace(fileName))
				throw new ArgumentNullException(nameof(fileName));
			if (string.IsNullOrWhiteSpace(destinationFileName))
				throw new ArgumentNullException(nameof(destinationFileName));
			SourceFileName = fileName;
			DestinationFileName = destinationFileName;
		}
	}

	/// <summary>
	/// Результат выполнения команды ImportMacroCommand
	/// </summary>
	public class ImportMacroCommandResult
	{
		/// <summary>
		/// Обработанные метаданные файла представления макроса из библиотеки
		/// </summary>
		public DomainLayer.Macroes.MacroMetaData MetaData { get; }

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="metaData">Метаданные макроса.</param>
		public ImportMacroCommandResult(DomainLayer.Macroes.MacroMetaData metaData)
		{
			MetaData = metaData;
		}
	}
}
