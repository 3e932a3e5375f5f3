namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Wizard that shows its pages one after another.
    /// </summary>
    public interface IWizard
    {
        void Close();
    }
}
