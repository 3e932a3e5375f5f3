using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.Macroes;

/// <summary>
///     Представляет параметры экземпляра макроса.
/// </summary>
public sealed class ElementMacroSnapshot
{
	#region Свойства

	/// <summary>
	///     Блок-макрос.
	/// </summary>
	public ElementBlockSnapshot ElementBlockSnapshot { get; }

	/// <summary>
	///     Идентификатор макроса, формирующего данные блока.
	/// </summary>
	public Guid MacroUniqueId { get; }

	/// <summary>
	///     Свойства макроса.
	/// </summary>
	public ArrayPropertySnapshot Properties { get; }

	/// <summary>
	///     Идентификатор выражения, обновившего последним входные данные.
	/// </summary>
	public Guid? LastUpdatingId { get; }

	#endregion

	#region Конструктор

	/// <summary>
	///     Создает новый экземпляр параметров экземпляра макроса.
	/// </summary>
	/// <param name="elementBlockSnapshot">Блок-макрос (не может быть <see langword="null"/>).</param>
	/// <param name="macroUniqueId">Идентификатор макроса, формирующего данные блока (не может быть <see langword="null"/>).</param>
	/// <param name="properties">Свойства макроса (<see langword="null"/>, если значений по умолчанию достаточно).</param>
	/// <param name="lastUpdatingId">Идентификатор выражения, обновившего последним входные данные (<see langword="null"/>, если не выбран).</param>
	public ElementMacroSnapshot(ElementBlockSnapshot elementBlockSnapshot, Guid macroUniqueId, ArrayPropertySnapshot properties, Guid? lastUpdatingId)
	{
		// No argument is checked here: the "not null" rules in the parameter docs rest on the
		// caller, and a null block is stored as given. The snapshot is immutable, so every
		// property keeps the value passed in for the object's lifetime.
		ElementBlockSnapshot = elementBlockSnapshot;
		MacroUniqueId = macroUniqueId;
		// A null Properties is kept as null and means the macro's default property values are
		// enough, so readers must handle null rather than expect an empty array.
		Properties = properties;
		LastUpdatingId = lastUpdatingId;
	}

	#endregion
}
