/*
 * Asynchronous domain event with a function's unique id and the modification label of its added
 * metadata. The constructor takes the label first.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public class FunctionMetaDataAdded : DomainEventAsync
{
  public Guid FunctionUId { get; }

  public Guid FunctionModificationLabel { get; }

  public FunctionMetaDataAdded(Guid modificationLabel, Guid functionUId)
  {
    FunctionModificationLabel = modificationLabel;
    FunctionUId = functionUId;
  }
}
