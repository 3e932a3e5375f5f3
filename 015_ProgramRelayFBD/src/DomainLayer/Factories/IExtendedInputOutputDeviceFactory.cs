/*
 * Adds new inputs and outputs to a drawing document, taking the input descriptions and the output
 * descriptions as two separate sequences.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IExtendedInputOutputDeviceFactory
{
    void AddNewInputsOutputs(NDrawingDocument document, IEnumerable<InOutDescription> inputDescriptions, IEnumerable<InOutDescription> outputDescriptions);
}
