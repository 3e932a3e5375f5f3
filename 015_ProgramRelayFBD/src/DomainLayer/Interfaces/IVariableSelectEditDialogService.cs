namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Варинат предоставления сервиса выбора переменной
    /// </summary>
    public interface IVariableSelectEditDialogService
    {
        /// <summary>
        /// Показывает диалог выбора переменной для записи (чтения) из вспомогательного ПР, для отображения переменной,
        /// хранящейся в настоящем ПР
        /// </summary>
        /// <param name="remoteVariableInfo"></param>
        /// <param name="selectedDecorator"></param>
        /// <param name="textNullablePage">Текст, отображаемый в графе "Значение". Если отсутствует, то отображаться будет значение 
        /// переменной, на которую ссылается переданный remoteVariableInfo</param>
        /// <returns></returns>
        bool SelectVariableFromCurrentDocument(BaseVariableInfo remoteVariableInfo,
            out VariableInfoBaseDecorator selectedDecorator, string textNullablePage);
    }
}
