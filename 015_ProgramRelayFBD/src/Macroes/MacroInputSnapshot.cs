using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.Macroes;

/// <summary>
///     Представляет параметры входного сигнала.
/// </summary>
public sealed class MacroInputSnapshot
{
	#region Свойства

	/// <summary>
	///     Входной сигнал блока.
	/// </summary>
	public ElementInputSnapshot ElementInputSnapshot { get; }

	/// <summary>
	///     Наименование входного сигнала макроса.
	/// </summary>
	public string InputName { get; }

	#endregion

	#region Конструктор

	/// <summary>
	///     Создает новый экземпляр параметров входного сигнала
	/// </summary>
	/// <param name="elementInputSnapshot">Входной сигнал блока (не может быть <see langword="null"/>).</param>
	/// <param name="inputName">Наименование входного сигнала макроса (не может быть <see langword="null"/>).</param>
	public MacroInputSnapshot(ElementInputSnapshot elementInputSnapshot, string inputName)
	{
		// Neither argument is validated; a null input or name passed in is stored unchanged
		// despite the documented rule.
		ElementInputSnapshot = elementInputSnapshot;
		// InputName links this block input to the macro input of that name.
		InputName = inputName;
	}

	#endregion
}
