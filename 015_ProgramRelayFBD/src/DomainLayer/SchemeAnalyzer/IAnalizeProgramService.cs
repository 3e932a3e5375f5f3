namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Threading;
	using global::Jalmenex.Compiling;
	using global::Jalmenex.ProgrammableRelay;
	using global::ProgramRelayFBD.DomainLayer.Compilers;

	/// <summary>Основной сервис разбора программы.</summary>
	/// <remarks>Проходит по программе исследуя коллекцию символов. Анализирует их на предмет того, являютсям ли они блоками или нет. Собирает информацию об использовании модулей и групп поставщиков модулей.</remarks>
	public interface IAnalizeProgramService
	{
		/// <summary>
		/// Walks the program symbols and returns the building elements; the callback, if given,
		/// receives each element.
		/// </summary>
		IEnumerable<IBuildingElement> AnalizeProgram(ProgramCode program, DataCompiler data, CancellationToken cancellationToken, Action<Element> callback = null);
	}
}
