namespace ProgramRelayFBD
{
    public abstract partial class PropertyBase
    {
        /// <summary>
        /// Сообщает главному окну, что свойства изменились и программу надо собрать заново.
        /// </summary>
        public virtual void OnPropertyChanged(IFormView mainForm)
        {
            mainForm.SetNeedUpdateProgram();
        }
    }
}
