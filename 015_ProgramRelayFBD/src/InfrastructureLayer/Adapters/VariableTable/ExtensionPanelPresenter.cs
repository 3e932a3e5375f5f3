/*
 * Acts as the bindable model behind the panel that shows a variable's mapping parameter. It holds
 * the current view model and a visibility flag, and raises property-change notifications when
 * either is set. The Show methods always replace the view model. The Update methods act only while
 * the panel is visible and only for the variable whose UId is shown now. It also hands out the
 * code-page validation service through GetService and returns path hints through GetAll. The
 * constructor registers a type description provider for lists of enum value and name pairs.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

using ApplicationLayer.ContainersVer2;
using ApplicationLayer.ContainersVer2.VariableTable;
using ApplicationLayer.Services;
using DomainLayer.ContainersVer2.Model;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.General.Annotations;
using Jalmenex.ProgrammableRelay;
using Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Представляет класс проектный части MVP-паттерна для панели
/// расширенных параметров переменной реле.
/// </summary>
public sealed class ExtensionPanelPresenter : MVP.BaseViewModel,
    IMappingParameterPresenter,
    IServiceProvider,
    IValueSource
{
    #region Fields
    /// <summary>
    /// Starts as true; while it is false, both Update methods return without changing anything.
    /// </summary>
    bool _panelVisible = true;
    /// <summary>
    /// Never null, because the constructor starts it with an empty view model and every later
    /// assignment builds a new one. The Update methods rely on this to read VariableUId.
    /// </summary>
    MappingParameterViewModel _currentViewModel;
    readonly IValidateTextByCodePageService _validateTextByCodePage;
    #endregion

    #region Properties
    /// <summary>
    /// Возвращает или задает компонент для работы с параметрами.
    /// </summary>
    public IMappingParameterComponent ParameterComponent
    {
        // Must be set before ShowMappingParameterProperties or UpdateViewModel is called, or they
        // throw InvalidOperationException.
        get;
        set;
    }

    /// <summary>
    /// Возвращает или задает модель представления данных
    /// </summary>
    [Bindable(true)]
    public MappingParameterViewModel SelectedMappingParameter
    {
        get
        {
            return _currentViewModel;
        }
        set
        {
            // Notifies on every assignment, even when the same instance is assigned again.
            _currentViewModel = value;
            OnPropertyChanged(
                nameof(SelectedMappingParameter));
        }
    }

    /// <summary>
    /// Возвращает или задает флаг видимости панели свойств.
    /// </summary>
    [Bindable(true)]
    public bool PanelVisible
    {
        get
        {
            return _panelVisible;
        }
        set
        {
            // As with the view model, every assignment raises PropertyChanged, even when the value
            // is unchanged.
            _panelVisible = value;
            OnPropertyChanged(
                nameof(PanelVisible));
        }
    }
    #endregion

    #region Constructor
    internal ExtensionPanelPresenter(IValidateTextByCodePageService validateTextByCodePage)
    {
        if (validateTextByCodePage == null)
        {
            throw new ArgumentNullException(nameof(validateTextByCodePage));
        }

        _validateTextByCodePage = validateTextByCodePage;
        // An empty view model tied to this presenter, so GetAll and the UId comparison work before
        // anything is shown.
        _currentViewModel = MappingParameterViewModel.AsEmpty(this);

        // TypeDescriptor registration applies to the List type across the whole process, not just
        // this instance. Each new presenter pushes one more provider on top of those already
        // there.
        TypeDescriptor.AddProvider(new ListStringDescriptionProvider(typeof(List<(ushort Value, string Name)>),
            this),
            typeof(List<(ushort Value, string Name)>));
    }
    #endregion

    #region IMappingParameterPresenter implementation
    /// <inheritdoc />
    public void ShowMappingParameterProperties([CanBeNull] MappingParameter parameterData,
        Guid variableUId,
        VariableType variableType,
        IEnumerable<string> pathHints,
        IEnumerable<(ushort Value, string Name)> enumValues)
    {
        // Checked before parameterData, so a missing component throws even when an empty view
        // model would be shown.
        if (ParameterComponent == null)
        {
            throw new InvalidOperationException();
        }

        // A null parameter shows an empty view model; otherwise a fresh one is built from the
        // parameter data.
        SelectedMappingParameter = parameterData == null
            ? MappingParameterViewModel.AsEmpty(this)
            : CreateViewModel(parameterData, ParameterComponent, variableUId, pathHints, enumValues);
    }

    /// <inheritdoc />
    public void ShowEmptyPropeties()
    {
        SelectedMappingParameter = MappingParameterViewModel.AsEmpty(this);
    }

    /// <inheritdoc />
    public void UpdateViewModel(MappingParameter parameter, Guid variableUId)
    {
        // For example, if variable A is shown and an update for variable B arrives, nothing
        // changes; the same happens while the panel is hidden.
        if (!_panelVisible || _currentViewModel.VariableUId != variableUId)
        {
            return;
        }

        if (ParameterComponent == null)
        {
            throw new InvalidOperationException();
        }

        // Keeps the current path hints and enum values, so only the parameter data is refreshed.
        SelectedMappingParameter = CreateViewModel(
            parameter, ParameterComponent, variableUId, _currentViewModel.Paths, _currentViewModel.EnumValues);
    }

    /// <inheritdoc />
    public void UpdateMappingTypeCollection(VariableType variableType, Guid variableUId)
    {
        if (!_panelVisible || _currentViewModel.VariableUId != variableUId)
        {
            return;
        }

        // Changes the existing view model in place instead of replacing it, so
        // SelectedMappingParameter raises no notification here.
        _currentViewModel.SupportedMappingTypes = GetSupportedMappingTypesByVariableType(variableType);
    }

    public bool ShowDefaultValueErrorDialog(string variableName, string newDefaultValue)
    {
        // The message is filled with the variable name and the rejected default value; the method
        // returns true only when the user chooses Yes.
        return MessageBoxEx.Show(
            string.Format(Resources.VariableTable_DefaultValueInInvalidRange, variableName, newDefaultValue),
            Brand.Current.AppTitle,
            MessageBoxButtons.YesNo,
            JalmenexSystemImages.Exclamation) == DialogResult.Yes;
    }

    /// <inheritdoc />
    public IEnumerable<string> GetAll()
    {
        // Gives the path hints of the current view model, including those of the empty one.
        return SelectedMappingParameter.Paths;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Возвращает поддерживаемые типы преобразований для переменной
    /// заданного типа.
    /// </summary>
    /// <param name="variableType">Тип переменной.</param>
    /// <returns>Массив поддерживаемых типов преобразований.</returns>
    private static MappingType[] GetSupportedMappingTypesByVariableType(VariableType variableType)
    {
        // An integer variable gets four mapping types and a Float gets Decimal only. Any other
        // type throws NotSupportedException, and that also stops CreateViewModel.
        return variableType switch
        {
            VariableType.BinaryAndDecimalInteger => new[]
            {
                MappingType.Decimal,
                MappingType.Hex,
                MappingType.Binary,
                MappingType.Enum
            },
            VariableType.Float => new[] { MappingType.Decimal },
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Создает и возвращает новую модель представления на основе
    /// заданных данных о параметре.
    /// </summary>
    /// <param name="parameterData">Данные о параметре.</param>
    /// <param name="component">Компонент для работы с параметрами.</param>
    /// <param name="variableUId">УИД переменной.</param>
    /// <param name="paths">Коллекция значений строки
    /// <see cref="MappingParameter.Path"/> параметра, используемые для
    /// рекомендаций при вводе.</param>
    /// <param name="enumValues">Коллекция пар значений
    /// перечислений, используемая в соответствии с
    /// <see cref="ListStringDescriptionProvider"/>.</param>
    /// <returns>Новая модель представления.</returns>
    private MappingParameterViewModel CreateViewModel(MappingParameter parameterData,
        IMappingParameterComponent component,
        Guid variableUId,
        IEnumerable<string> paths,
        IEnumerable<(ushort Value, string Name)> enumValues)
    {
        // Each value is paired with a default: an empty string for name, limits and path, Yes for
        // visibility and editability, false for archiving, and Decimal for the mapping type.
        // Missing limits become null through the null-conditional ToString. The supported types
        // come from the parameter's own DataType.
        return new MappingParameterViewModel(
            new ValueWithDefault<string>(parameterData.Name, string.Empty),
            new ValueWithDefault<string>(parameterData.MinValue?.ToString(), string.Empty),
            new ValueWithDefault<string>(parameterData.MaxValue?.ToString(), string.Empty),
            new ValueWithDefault<Visibility>(
                parameterData.IsVisible ? Visibility.Yes : Visibility.No,
                Visibility.Yes),
            new ValueWithDefault<Editable>(
                parameterData.IsEditable ? Editable.Yes : Editable.No,
                Editable.Yes),
            new ValueWithDefault<bool>(parameterData.IsArchivable, false),
            new ValueWithDefault<MappingType>(
                MappingParameterTranslator.From(parameterData.MappingType),
                MappingType.Decimal),
            new ValueWithDefault<string>(parameterData.Path, string.Empty),
            component,
            variableUId,
            GetSupportedMappingTypesByVariableType(parameterData.DataType),
            paths,
            enumValues,
            this);
    }

    public object GetService(Type serviceType)
    {
        // True for IValidateTextByCodePageService itself and for any type it can be assigned to,
        // such as object, so all of these get the validation service.
        if (serviceType.IsAssignableFrom(typeof(IValidateTextByCodePageService)))
        {
            return _validateTextByCodePage;
        }

        // Any other requested type throws instead of returning null.
        throw new NotSupportedException();
    }

    internal MappingParameterComponent CreateMappingParameterComponent(DomainLayer.ContainersVer2.IMappingParameterRepository mappingParameterRepository, IVariableManager variableManager)
    {
        // The new component gets this presenter and the same validation service the presenter
        // hands out through GetService.
        return new MappingParameterComponent(this, mappingParameterRepository, variableManager, _validateTextByCodePage);
    }
    #endregion
}
