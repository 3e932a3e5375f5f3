namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Makes the presenter of the label editor for the edited item.
    /// </summary>
    public interface ILabelButtonEditingPresenterFactory
    {
        ILabelButtonEditingPresenter Create(object dataBoundItem);
    }
}
