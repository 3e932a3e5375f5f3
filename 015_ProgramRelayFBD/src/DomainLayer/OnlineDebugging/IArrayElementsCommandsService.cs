namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Представляет интерфейс для предоставления обновлённых данных команд
/// на чтение и запись элементов массива
/// </summary>
public interface IArrayElementsCommandsService
{ 
    /// <summary>
    /// Обновляет данные команд чтения по актуальным элементам массива
    /// </summary>
    /// <param name="debuggingData">
    /// Актуальные данные чтения элементов массива для онлайн-дебага
    /// </param>
    void UpdateReadCommandsByArrayElements(DebuggingArrayElementsReadData debuggingData);

    /// <summary>
    /// Обновляет данные команд записи по актуальным элементам массива
    /// </summary>
    /// <param name="debuggingData">
    /// Актуальные данные записи элементов массива для онлайн-дебага
    /// </param>
    void UpdateWriteCommandsByArrayElements(DebuggingArrayElementsWriteData debuggingData);
}
