/*
 * Asynchronous domain event raised with a function block's unique id and the modification label of
 * its newly added metadata.
 */
using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public class FunctionBlockMetaDataAdded : DomainEventAsync
{
  /// <summary>
  /// Идентификатор функционального блока
  /// </summary>
  public Guid FunctionBlockUId { get; }

  public Guid FunctionBlockModificationLabel { get; }

  /// <summary>
  /// The label comes first and the id second, the reverse of the property order. Both are Guids, so
  /// swapped arguments still compile.
  /// </summary>
  public FunctionBlockMetaDataAdded(Guid modificationLabel, Guid functionBlockUId) 
  {
    FunctionBlockModificationLabel = modificationLabel;
    FunctionBlockUId = functionBlockUId;    
  }
}
