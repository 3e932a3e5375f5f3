/*
 * Domain event that links the unique id of a function block that was replaced to the unique id of
 * the block replacing it.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionBlockReplaced : DomainEvent
{
  public FunctionBlockReplaced(Guid oldFunctionBlockUId, Guid newFunctionBlockUId)
  {
    OldFunctionBlockUId = oldFunctionBlockUId;
    NewFunctionBlockUId = newFunctionBlockUId;
  }

  public Guid OldFunctionBlockUId { get; }
  public Guid NewFunctionBlockUId { get; }
}
