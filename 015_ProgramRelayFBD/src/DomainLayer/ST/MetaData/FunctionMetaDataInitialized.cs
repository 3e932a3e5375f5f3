/*
 * Domain event that carries the metadata of a set of functions, snapshotted into an array at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.MetaData;

public class FunctionMetaDataInitialized : DomainEvent
{
  public IReadOnlyList<FunctionMetaData> MetaDatas { get; }

  public FunctionMetaDataInitialized(IEnumerable<FunctionMetaData> metaDatas)
  {
    MetaDatas = metaDatas.ToArray();
  }
}
