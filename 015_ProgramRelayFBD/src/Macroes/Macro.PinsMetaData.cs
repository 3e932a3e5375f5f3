using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.Macroes
{
	public partial class Macro
	{
		/// <summary>
		/// Describes the inputs and the outputs of the macro in its metadata as the pins on the
		/// scheme stand, in their order; a pin keeps the description that its name had.
		/// </summary>
		public void UpdateInputsOutputsMetaData()
		{
			var oldInputs = MetaData.Inputs.ToList();
			MetaData.Inputs.Clear();
			foreach (var pin in ActiveLayer.Nodes.OfType<MacroInput>().OrderBy(item => item.IndexInput))
			{
				var property = (MacroInput.PropertyMacroInput)pin.Property;
				var description = oldInputs.FirstOrDefault(item => item.InputName == property.NameInput)?.Description.Value;
				MetaData.Inputs.Add(property.TypeInput == VariableType.DeviceArray
					? new MacroMetaDataArrayInput(property.ElementType, property.ArrayRange, property.NameInput,
						property.TypeInput, description)
					: new MacroMetaDataInput(property.NameInput, property.TypeInput, description));
			}

			var oldOutputs = MetaData.Outputs.ToList();
			MetaData.Outputs.Clear();
			foreach (var pin in ActiveLayer.Nodes.OfType<MacroOutput>().OrderBy(item => item.GetIndex()))
			{
				var property = (MacroOutput.PropertyMacroOutput)pin.Property;
				var description = oldOutputs.FirstOrDefault(item => item.OutputName == property.NameOutput)?.Description.Value;
				MetaData.Outputs.Add(property.TypeOutput == VariableType.DeviceArray
					? new MacroMetaDataArrayOutput(property.ElementType, property.ArrayRange, property.NameOutput,
						property.TypeOutput, description)
					: new MacroMetaDataOutput(property.NameOutput, property.TypeOutput, description));
			}
		}
	}
}
