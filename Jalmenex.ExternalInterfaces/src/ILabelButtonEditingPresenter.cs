namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Presenter of the editor of the label of a button.
    /// </summary>
    public interface ILabelButtonEditingPresenter
    {
    }
}
