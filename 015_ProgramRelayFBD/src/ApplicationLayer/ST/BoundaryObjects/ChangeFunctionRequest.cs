/*
 * Carries the data needed to change an existing function: its id, name, password, inputs, single
 * output, invoked functions and domain meta data. Inputs and invocations are copied into arrays,
 * while the output and meta data are kept as passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class ChangeFunctionRequest
{
    public Guid FunctionId { get; }

    public string Name { get; }

    public Password Password { get; }

    public IReadOnlyList<Input> Inputs { get; }

    public FunctionOutput Output { get; }

    public IReadOnlyCollection<Guid> NewFunctionInvocations { get; }

    public global::ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionMetaData MetaData { get; }

    public ChangeFunctionRequest(Guid functionId, string name, string password, IEnumerable<Input> inputs, FunctionOutput output,
        IEnumerable<Guid> newFunctionInvocations, global::ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionMetaData metaData)
    {
        FunctionId = functionId;
        Name = name;
        Password = new Password(password);
        Inputs = inputs.ToArray();
        Output = output;
        MetaData = metaData;
        // A null invocation list stays null, whereas a null inputs sequence makes ToArray above
        // throw ArgumentNullException.
        NewFunctionInvocations = newFunctionInvocations?.ToArray();
    }
}
