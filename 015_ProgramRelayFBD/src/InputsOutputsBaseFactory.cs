using Nevron.Diagram;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Places the input and output blocks of a new document: those of the device, of a module or of
	/// a macro.
	/// </summary>
	public abstract class InputsOutputsBaseFactory
	{
		public abstract void CreateInputsOutputs(NDrawingDocument document);
	}
}
