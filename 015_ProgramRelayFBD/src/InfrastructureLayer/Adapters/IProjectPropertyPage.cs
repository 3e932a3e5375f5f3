namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// A page of the project properties dialog; Text is its caption.
    /// </summary>
    public interface IProjectPropertyPage
    {
        string Text { get; }
        /// <summary>
        /// Applies the page's input when the dialog is confirmed.
        /// </summary>
        void OnOk();

        /// <summary>
        /// Возвращает текст ошибки в поле ввода
        /// </summary>
        string GetError();
    }
}
