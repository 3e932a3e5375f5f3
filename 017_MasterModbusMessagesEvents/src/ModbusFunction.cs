namespace MasterModbus.Messages
{
	/// <summary>
	/// Modbus function used to poll a slave device variable; None means no function is set.
	/// </summary>
	public enum ModbusFunction
	{
		None,
		OxO1,
		OxO2,
		OxO3,
		OxO4,
		OxO5,
		OxO6,
		Ox1O,
		OxOf
	}
}
