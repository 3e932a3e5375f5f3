/*
 * Declares an internal TryRebindVariable for an Element and a BaseVariableInfo, returning a
 * StoreVariableRebindResult.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal interface IStoreVariableDragDropRebindService
    {
        StoreVariableRebindResult TryRebindVariable(Element element, BaseVariableInfo variableInfo);
    }
}
