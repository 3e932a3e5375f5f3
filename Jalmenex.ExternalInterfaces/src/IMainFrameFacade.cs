namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Main window of the host as the modules see it.
    /// </summary>
    public interface IMainFrameFacade
    {
    }
}
