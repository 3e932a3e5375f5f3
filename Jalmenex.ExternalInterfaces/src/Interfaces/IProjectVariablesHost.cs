namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the add-ons that work with the variables of the project.
    /// </summary>
    public interface IProjectVariablesHost : IAddOnHost
    {
    }
}
