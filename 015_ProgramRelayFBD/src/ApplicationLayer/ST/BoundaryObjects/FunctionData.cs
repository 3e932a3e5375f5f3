/*
 * Holds a function's full data, namely its inputs, single output, name, source code and password,
 * for passing between layers; the inputs are copied into an array, which throws if the sequence is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class FunctionData
{
    public Guid FunctionUniqueId { get; }

    public IReadOnlyList<Input> Inputs { get; }

    public FunctionOutput Output { get; }

    public string Name { get; }

    public Password Password { get; }

    public string SourceCode { get; }

    public FunctionData(Guid functionUniqueId, IEnumerable<Input> inputs, FunctionOutput output, string name, string sourceCode, string password)
    {
        FunctionUniqueId = functionUniqueId;
        Inputs = inputs.ToArray();
        Output = output;
        Name = name;
        SourceCode = sourceCode;
        Password = new Password(password);
    }
}
