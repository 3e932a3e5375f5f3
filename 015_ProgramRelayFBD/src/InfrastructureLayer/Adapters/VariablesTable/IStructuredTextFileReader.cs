namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

/// <summary>
/// Объект для чтения текстового файла со структурированным содержимым.
/// </summary>
public interface IStructuredTextFileReader
{
    /// <summary>
    /// Must be called before reading; check CanRead before each ReadFields call and call
    /// CloseOpenFile when done.
    /// </summary>
    public void OpenFile(string filePath);
    /// <summary>
    /// Считать текущую строку в текстовом файле.
    /// </summary>
    /// <returns>Массив строк из текущей позиции курсора.</returns>
    public string[] ReadFields();
    /// <summary>
    /// Возможность чтения файла.
    /// </summary>
    public bool CanRead { get; }
    /// <summary>
    /// Закрыть открытый файл.
    /// </summary>
    public void CloseOpenFile();
}
