namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Wizard whose pages change while it runs.
    /// </summary>
    public interface IWizardDynamic
    {
    }
}
