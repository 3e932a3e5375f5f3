namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Репозиторий дескрипторов параметров
/// </summary>
public interface IParameterDescriptorRepository
{
    /// <summary>
    /// Добавить дескриптор параметра
    /// </summary>
    /// <param name="parameterDescriptor">Добавляемый дескриптор</param>
    void AddParameterDescriptor(ParameterDescriptor parameterDescriptor);

    /// <summary>
    /// Добавить дескриптор параметра с проверкой на уникальность название
    /// </summary>
    /// <param name="parameterDescriptor">Добавляемый дескриптор</param>
    void AddParameterDescriptorWithUniqueProperty(ParameterDescriptor parameterDescriptor);

    /// <summary>
    /// Загрузить коллекцию дескрипторов параметров
    /// </summary>
    /// <returns>Коллекция дескрипторов параметров</returns>
    IEnumerable<ParameterDescriptor> LoadAll();

    /// <summary>
    /// Загрузить дескрипторы, индекс свойства которых не уникален
    /// </summary>
    /// <returns>Дескрипторы, индекс свойства которых не уникален</returns>
    IEnumerable<ParameterDescriptor> LoadWithNonUniqueProperties();
}
