/*
 * Domain event that carries the metadata of a set of function blocks. The metadata is copied into
 * an array at construction, so later changes to the source are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ST.MetaData;

public class FunctionBlockMetaDataInitialized : DomainEvent
{
  public IReadOnlyList<FunctionBlockMetaData> MetaDatas { get; }

  public FunctionBlockMetaDataInitialized(IEnumerable<FunctionBlockMetaData> metaDatas)
  {
    MetaDatas = metaDatas.ToArray();
  }
}
