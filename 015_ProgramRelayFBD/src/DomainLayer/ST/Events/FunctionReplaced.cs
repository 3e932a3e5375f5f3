/*
 * Domain event that links the unique id of a replaced function to the unique id of the function
 * replacing it.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionReplaced : DomainEvent
{
  public FunctionReplaced(Guid oldFunctionUId, Guid newFunctionUId)
  {
    OldFunctionUId = oldFunctionUId;
    NewFunctionUId = newFunctionUId;
  }

  public Guid OldFunctionUId { get; }
  public Guid NewFunctionUId { get; }
}
