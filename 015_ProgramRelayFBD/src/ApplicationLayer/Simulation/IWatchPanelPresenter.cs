using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

/// <summary>
/// Presenter of the watch table for simulation variables.
/// </summary>
public interface IWatchPanelPresenter
{
    /// <summary>
    /// Raised when the user adds a variable from the panel.
    /// </summary>
    event EventHandler<ObservedVariableAddedEventArgs> VariableWasAddedFromPanel;

    /// <summary>
    /// Raised when the user changes a variable value in the panel.
    /// </summary>
    event EventHandler<ObservedVariableValueChangedEventArgs> VariableValueChangedByUser;

    /// <summary>
    /// Возвращает все наблюдаемые переменные.
    /// </summary>
    IEnumerable<BaseVariableInfo> GetObservedVariables();
    
    /// <summary>
    /// Возвращает измененые переменные.
    /// </summary>
    IEnumerable<BaseVariableInfo> GetModifiedVariables();

    /// <summary> Добавляет или обновляет стандартную переменную.</summary>
    /// <param name="variable">Переменная <see cref="BaseVariableInfo" /> .</param>
    void AddStandardVariable(BaseVariableInfo variable);

    /// <summary> Добавляет или обновляет массив переменных.</summary>
    /// <param name="arrayVariable">Например, stVarArray[5] .</param>
    /// <param name="arrayElements">Например, stVarArray[5], stVarArray[6] .</param>
    void AddArrayVariable(BaseVariableInfo arrayVariable, IEnumerable<BaseVariableInfo> arrayElements);

    /// <summary> Содержит ли таблица наблюдения переменную с таким <see cref="Guid" />.</summary>
    /// <param name="variableUniqueId">Уникальный идентификатор переменной.</param>
    bool ContainsVariableByUniqueId(Guid variableUniqueId);

    /// <summary>
    /// Подготавливает <see cref="WatchPanelPresenter"/> к работе со StandardVariable <paramref name="variable"/>.
    /// Устанавливает первоначальное значение исходя из параметра <paramref name="newValue"/>.
    /// </summary>
    void InitializeStandardVariableValue(BaseVariableInfo variable, object newValue);

    /// <summary>
    /// Подготавливает <see cref="WatchPanelPresenter"/> к работе с ArrayVariable <paramref name="variable"/>.
    /// Устанавливает первоначальные значения исходя из параметра <paramref name="elementValues"/>.
    /// </summary>
    void InitializeArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues);
    
    /// <summary>
    /// Обновляет стандартную переменную в режиме симуляции.
    /// </summary>
    void UpdateStandardVariableValue(BaseVariableInfo variable, object newValue);

    /// <summary>
    /// Обновляет массив переменных в режиме симуляции.
    /// </summary>
    void UpdateArrayVariableValue(BaseVariableInfo variable, IReadOnlyList<object> elementValues);

    /// <summary>
    /// Сбрасывает стандартную переменную в режиме симуляции, если меняются текущие значения.
    /// </summary>
    void ResetStandardVariableValueIfModified(BaseVariableInfo variable, object newValue);

    /// <summary>
    /// Обновляет массив переменных в режиме симуляции, если одна из его ячеек меняет значения.
    /// </summary>
    void ResetArrayVariableValueIfModified(BaseVariableInfo variable, IReadOnlyList<object> elementValues);

    /// <summary>
    /// Удаляет переменную по идентификатору из таблицы наблюдения.
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор переменной.</param>
    void RemoveVariableById(Guid variableUniqueId);

    /// <summary>
    /// Сбрасывает все значения в таблице наблюдения в значения по умолчанию.
    /// </summary>
    void ResetVariableValuesToDefault();

    /// <summary>
    /// Полностью сбрасывает настройки наблюдения.
    /// </summary>
    void Reset();
}
