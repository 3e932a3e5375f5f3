/*
 * Reads, writes and resets device parameters. OpenAndRead and OpenAndWrite each accept either a
 * single parameter or a sequence. The sequence form of OpenAndWrite returns a sequence of bools
 * instead of a single result.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IParametersCommunication
{
    bool OpenAndRead(IEnumerable<Parameter> parameters);

    bool OpenAndRead(Parameter parameter);

    IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters);

    bool OpenAndWrite(Parameter parameter);
    
    bool ReadParameter(Parameter parameter);

    bool ResetParameter(Parameter parameter);

    bool WriteParameter(Parameter parameter);
}
