using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;

/// <summary>
/// Объект передачи результатов загрузки
/// </summary>
public class LoadedResult
{
    /// <summary>
    /// Метаданные файлов и их расположение
    /// </summary>
    public IReadOnlyList<MetaDataFile> MetaDataFiles { get; }
    /// <summary>
    /// Информация о минимальной версии, необходимой прошивке контроллера, для работы компонента
    /// </summary>
    public IReadOnlyList<MinRequiredVersionFileData> MinRequiredVersionFileData { get; }
    /// <summary>
    /// Старые версии макросов
    /// </summary>
    public IReadOnlyList<string> OldMacroFileNames { get; }
    /// <summary>
    /// Старые версии устройств
    /// </summary>
    public IReadOnlyList<string> OldDeviceFileNames { get; }

    /// <summary>
    /// Ошибки при загрузке компонентов
    /// </summary>
    public IReadOnlyList<string> Errors { get; }

    /// <summary>
    /// Every sequence is copied into an array, so the result does not change if the caller's
    /// collections change later. None of the arguments may be null.
    /// </summary>
    public LoadedResult(
        IEnumerable<MetaDataFile> metaDataFiles,
        IEnumerable<string> oldMacroFileNames,
        IEnumerable<string> oldDeviceFileNames,
        IEnumerable<string> errors,
        IEnumerable<MinRequiredVersionFileData> minRequiredVersionFileData)
    {
        MetaDataFiles = metaDataFiles.ToArray();
        OldMacroFileNames = oldMacroFileNames.ToArray();
        OldDeviceFileNames = oldDeviceFileNames.ToArray();
        Errors = errors.ToArray();
        MinRequiredVersionFileData = minRequiredVersionFileData.ToArray();
    }
}
