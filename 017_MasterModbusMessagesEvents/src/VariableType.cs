namespace MasterModbus.Messages
{
	/// <summary>
	/// How the registers of a slave device variable are read.
	/// </summary>
	public enum VariableType
	{
		Unsigned32Bit,
		Real32FloatingPointNumber,
		Real64FloatingPointNumber,
		Signed64Bit,
		Bcd32,

		/// <summary>
		/// The Modbus tables a relay variable of the master stands in.
		/// </summary>
		DiscreteInput,
		Coil,
		InputRegister,
		HoldingRegister
	}
}
