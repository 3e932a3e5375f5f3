/*
 * A specification satisfied by diagram elements whose unique id is among ids copied into an array
 * at construction. Each check is a linear scan of that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
internal sealed class CopingElementSpecification : ISpecification<INDiagramElement>
{
    private readonly Guid[] _elementsGuids;

    public CopingElementSpecification(IEnumerable<Guid> elementsGuids)
    {
        _elementsGuids = elementsGuids.ToArray();
    }

    public bool IsSatisfied(INDiagramElement entity)
    {
        return _elementsGuids.Contains(entity.UniqueId);
    }
}
