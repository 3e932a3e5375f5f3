/*
 * Asynchronous domain event that carries only the unique id of an added function block. Its
 * internal constructor means only this assembly can raise it.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public class FunctionBlockAdded : DomainEventAsync
{
  public Guid FunctionBlockUniqueId { get; }

  internal FunctionBlockAdded(Guid functionBlockUniqueId)
  {
    FunctionBlockUniqueId = functionBlockUniqueId;
  }
}
