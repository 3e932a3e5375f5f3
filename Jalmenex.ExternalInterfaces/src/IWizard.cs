namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Wizard that shows its pages one after another.
    /// </summary>
    public interface IWizard
    {
    }

    /// <summary>
    /// Wizard whose pages change while it runs.
    /// </summary>
    public interface IWizardDynamic
    {
    }
}
