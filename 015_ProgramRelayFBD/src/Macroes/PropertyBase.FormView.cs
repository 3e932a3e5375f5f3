namespace ProgramRelayFBD
{
    public abstract partial class PropertyBase
    {
        /// <summary>
        /// Сообщает главному окну, что свойства изменились: документ, который оно показывает,
        /// изменён, и программу надо собрать заново.
        /// </summary>
        public virtual void OnPropertyChanged(IFormView mainForm)
        {
            if (mainForm.GetActiveView()?.Document is { } document)
                document.IsModified = true;
            mainForm.SetNeedUpdateProgram();
        }
    }
}
