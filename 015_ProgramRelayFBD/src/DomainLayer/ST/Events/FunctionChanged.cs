/*
 * Domain event that holds a function's id, name, inputs, single output and password after a
 * change. The internal constructor keeps creation inside this assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionChanged : DomainEvent
{
    public Guid FunctionId { get; }
    public string Name { get; }
    public IReadOnlyList<Input> Inputs { get; }
    public FunctionOutput Output { get; }
    public Password Password { get; }

    internal FunctionChanged(
        Guid functionId,
        string name,
        IEnumerable<Input> inputs,
        FunctionOutput output,
        Password password)
    {
        FunctionId = functionId;
        Name = name;
        // The inputs are copied into an array, so later changes to the source sequence do not
        // reach handlers; a null sequence throws.
        Inputs = inputs.ToArray();
        Output = output;
        Password = password;
    }
}
