using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;
/// <summary>
/// Репозиторий описаний контейнеров и самого контейнера
/// </summary>
public interface IDescriptionItemRepository
{
    /// <summary>
    /// Сохранить коллекцию элементов описаний контейнера в файле
    /// </summary>
    /// <param name="descriptionItems">Коллекция элементов описаний</param>
    /// <param name="fileName">Имя файла</param>
    void StoreToFile(IEnumerable<DescriptionItem> descriptionItems, string fileName);

    /// <summary>
    /// Сохранить коллекцию элементов описаний контейнера в файле с созданием шаблона
    /// </summary>
    /// <param name="descriptionItems">Коллекция элементов описаний</param>
    /// <param name="fileName">Имя файла</param>
    void StoreToFileWithTemplateCreating(IEnumerable<DescriptionItem> descriptionItems, string fileName);

    /// <summary>
    /// Загрузить коллекцию элементов описаний контейнера из файла если он существует
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <returns>Коллекция элементов описаний контейнера из файла</returns>
    IEnumerable<DescriptionItem> LoadFromTemplateIfExist(string fileName);

    /// <summary>
    /// Асинхронно загрузить коллекцию элементов описаний контейнера из файла если он существует
    /// </summary>
    Task<IEnumerable<DescriptionItem>> LoadFromTemplateIfExistAsync(string fileName);

    /// <summary>
    /// Откатиться к шаблону
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    void RollBackToTemplate(string fileName);
}
