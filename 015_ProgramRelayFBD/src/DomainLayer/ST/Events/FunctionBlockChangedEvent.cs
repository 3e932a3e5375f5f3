/*
 * Domain event that carries a snapshot of a function block's signature and protection after a
 * change. The three lists are kept as the references the caller passed, not copied. If the
 * underlying collections are mutable, later changes to them are visible to handlers.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionBlockChangedEvent : DomainEvent
{
    public Guid FunctionBlockId { get; }
    public string Name { get; }
    public Password Password { get; }
    public IReadOnlyList<FunctionBlockInput> Inputs { get; }
    public IReadOnlyList<FunctionBlockOutput> Outputs { get; }
    public IReadOnlyList<Variable> Variables { get; }

    /// <summary>
    /// Parameter order differs from property order: the password comes last here, after the three
    /// lists.
    /// </summary>
    internal FunctionBlockChangedEvent(
        Guid functionBlockId,
        string name,
        IReadOnlyList<FunctionBlockInput> inputs,
        IReadOnlyList<FunctionBlockOutput> outputs,
        IReadOnlyList<Variable> variables,
        Password password)
    {
        FunctionBlockId = functionBlockId;
        Name = name;
        Inputs = inputs;
        Outputs = outputs;
        Variables = variables;
        Password = password;
    }
}
