namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

using DomainLayer.ContainersVer2.References;
using System.Collections.Generic;

/// <summary>
/// Представляет сервис отображения ссылок на переменные, которые нужно удалить.
/// </summary>
public interface IShowVariableReferencesToRemoveService
{
    #region Methods

    /// <summary>
    /// Отображает ссылки не переменные, которые нужно удалить.
    /// </summary>
    /// <param name="references">Ссылки на переменные, которые нужно отобразить.</param>
    /// <param name="variableManager">Полный перечень переменных.</param>
    void ShowVariableReferences(IEnumerable<VariableReferenceFromContainer> references, IVariableManager variableManager);
    #endregion
}
