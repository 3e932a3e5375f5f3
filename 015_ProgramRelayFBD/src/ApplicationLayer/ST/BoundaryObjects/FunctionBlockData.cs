/*
 * Holds a function block's full data, including its source code, for passing between layers; the
 * password string is wrapped in a Password value by the constructor.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class FunctionBlockData
{
    public Guid FunctionBlockUId { get; }
    
    public string Name { get; }
    
    public Password Password { get; }

    public string SourceCode { get; }
    
    public IReadOnlyList<Variable> Variables { get; }
    
    public IReadOnlyList<FunctionBlockInput> Inputs { get; }
    
    public IReadOnlyList<FunctionBlockOutput> Outputs { get; }
    
    public FunctionBlockData(Guid functionBlockUId, string name, string sourceCode,
        IReadOnlyList<Variable> variables, IReadOnlyList<FunctionBlockInput> inputs,
        IReadOnlyList<FunctionBlockOutput> outputs, string password)
    {
        FunctionBlockUId = functionBlockUId;
        Name = name;
        SourceCode = sourceCode;
        // The variable, input and output lists are stored as given, not copied, so a caller that
        // later changes them changes this object too.
        Variables = variables;
        Inputs = inputs;
        Outputs = outputs;
        Password = new Password(password);
    }
}
