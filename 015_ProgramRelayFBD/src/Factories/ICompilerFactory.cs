namespace ProgramRelayFBD.Factories
{
	using global::System;
	using global::Jalmenex.ProgrammableRelay;
	using global::ProgramRelayFBD.DomainLayer.Compilers;
	using global::ProgramRelayFBD.DomainLayer.Interfaces;

	/// <summary>Задат интерфейс для фабрики компиляторов.</summary>
	public interface ICompilerFactory
	{
		/// <summary>Создаёт новый компилятор в зависимости от представления и флага при необходимости.</summary>
		/// <param name="view">Представление, с которым связан компилятор.</param>
		/// <param name="isUpdatesIndicators">Флаг, показывающий необходимость индикации процесса компиляции.</param>
		/// <returns>Сформированный компилятор.</returns>
		BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, Boolean isUpdatesIndicators = true);
		/// <summary>Создает среду компиляции</summary>
		/// <returns>Сформированная среда компиляции</returns>
		IBuildEnvironment CreateBuildEnvironment();
	}
}
