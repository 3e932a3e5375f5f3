namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;

/// <summary>
/// Тип выхода ПИД-регулятора
/// </summary>
public enum OutputType
{
	/// <summary>
	/// регулирование по мощности
	/// </summary>
	[MyDescription("PID_PowerOutputType")]
	Power,

	/// <summary>
	/// регулирование дискретным сигналом
	/// </summary>
	[MyDescription("PID_RegDiscreteOutputType")]
	ValveDiscrete,
}
