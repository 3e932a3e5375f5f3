/*
 * Domain event that carries a function modification label, the unique id of the function block
 * that owns the invocation, and the function's previous unique id. The name marks this invocation
 * as one that could not be resolved.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public class FunctionInvocationNotResolved : DomainEvent
{
  public Guid FunctionModificationLabel { get; }

  public Guid OwnerFunctionBlockUId { get; }

  public Guid OldFunctionUId { get; }

  public FunctionInvocationNotResolved(Guid functionModificationLabel, Guid ownerFunctionBlockUId, Guid oldFunctionUId)
  {
    FunctionModificationLabel = functionModificationLabel;
    OwnerFunctionBlockUId = ownerFunctionBlockUId;
    OldFunctionUId = oldFunctionUId;
  }
}
