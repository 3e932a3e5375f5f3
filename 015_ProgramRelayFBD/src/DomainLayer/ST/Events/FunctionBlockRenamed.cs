/*
 * Domain event that records a function block's unique id together with its name before and after a
 * rename; the values are stored without checks.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionBlockRenamed : DomainEvent
{
  public FunctionBlockRenamed(Guid functionBlockUId, string oldName, string newName)
  {
    FunctionBlockUId = functionBlockUId;
    OldName = oldName;
    NewName = newName;
  }

  public Guid FunctionBlockUId { get; }
  public string OldName { get; }
  public string NewName { get; }
}
