/*
 * Stores function metadata keyed by function unique id. It supports lookup by that id, removal by
 * that id, and clearing everything.
 */
using System;
using ProgramRelayFBD.DomainLayer.ST.MetaData;

namespace ProgramRelayFBD.DomainLayer.ST;

public interface IFunctionMetaDataRepository
{
    void Store(FunctionMetaData metaData);

    void Clear();

    void RemoveByFunctionUId(Guid functionUId);

    FunctionMetaData LoadByFunctionUId(Guid functionUId);
}
