/*
 * Carries the data needed to change an existing function block: its id, name, password, inputs,
 * outputs, variables, invoked elements and domain meta data. The constructor copies the inputs,
 * outputs, variables and invocations into arrays, so later changes to the caller's collections
 * don't reach the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.MetaData;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;

public class ChangeFunctionBlockRequest
{
    public Guid FunctionBlockId { get; }
    
    public string Name { get; }
    
    public Password Password { get; }
    
    public IReadOnlyList<FunctionBlockInput> Inputs { get; }
    
    public IReadOnlyList<FunctionBlockOutput> Outputs { get; }
    
    public IReadOnlyList<Variable> Variables { get; }
    
    public IReadOnlyCollection<Guid> NewElementInvocations { get; }
    
    /// <summary>
    /// Written with global:: because this namespace has its own FunctionBlockMetaData class, and
    /// the bare name would resolve to that one.
    /// </summary>
    public global::ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionBlockMetaData MetaData { get; }
    
    public ChangeFunctionBlockRequest(Guid functionBlockId, string name, IEnumerable<FunctionBlockInput> inputs,
        IEnumerable<FunctionBlockOutput> outputs, IEnumerable<Variable> variables,
        IEnumerable<Guid> newElementInvocations, global::ProgramRelayFBD.DomainLayer.ST.MetaData.FunctionBlockMetaData metaData, string password)
    {
        FunctionBlockId = functionBlockId;
        Name = name;
        MetaData = metaData;
        Inputs = inputs.ToArray();
        Outputs = outputs.ToArray();
        Variables = variables.ToArray();
        // Only this sequence may be null, and then it stays null; a null for inputs, outputs or
        // variables makes ToArray throw ArgumentNullException.
        NewElementInvocations = newElementInvocations?.ToArray();
        Password = new Password(password);
    }
}
