/*
 * Asynchronous domain event that carries only the unique id of a function that was added.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public class FunctionAdded : DomainEventAsync
{
  public Guid FunctionUniqueId { get; }

  internal FunctionAdded(Guid functionUniqueId)
  {
    FunctionUniqueId = functionUniqueId;
  }
}
