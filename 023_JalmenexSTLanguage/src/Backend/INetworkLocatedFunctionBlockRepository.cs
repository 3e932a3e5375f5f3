namespace Jalmenex.STLanguage.Backend
{
    /// <summary>
    /// The function block instances that the networks hold.
    /// </summary>
    public interface INetworkLocatedFunctionBlockRepository
    {
    }
}
