using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

/// <summary>
/// Reads and writes device parameters. OpenAndWrite on a sequence returns one result per parameter,
/// in input order.
/// </summary>
public interface IParametersCommunication
{
    bool OpenAndRead(IEnumerable<Parameter> parameters);

    bool OpenAndRead(Parameter p);

    IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters);

    bool OpenAndWrite(Parameter p);
    
    bool ReadParameter(Parameter p);

    bool ResetParameter(Parameter p);

    bool WriteParameter(Parameter p);
}
