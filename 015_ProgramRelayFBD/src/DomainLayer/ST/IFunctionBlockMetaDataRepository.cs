/*
 * Stores function block metadata keyed by function block unique id. It supports lookup by that id,
 * removal by that id, and clearing everything.
 */
using System;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

namespace ProgramRelayFBD.DomainLayer.ST;

public interface IFunctionBlockMetaDataRepository
{
    void Store(FunctionBlockMetaData metaData);

    void Clear();

    void RemoveByFunctionBlockUId(Guid functionBlockUId);

    FunctionBlockMetaData LoadByFunctionBlockUId(Guid functionBlockUId);
}
