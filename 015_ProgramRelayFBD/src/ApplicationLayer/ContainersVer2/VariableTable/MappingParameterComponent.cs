/*
 * Applies edits from the mapping parameter panel to a variable's mapping parameter. Most edits go
 * through one helper that loads the parameter by variable id, runs the change and stores the
 * parameter again. When no parameter exists, the edit is dropped without error. Names and
 * enumeration names are checked against the code page before anything is stored. Changing the
 * mapping type or the enumeration values also pushes the new limits and values to the given view
 * model, when one is passed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

/// <summary>
/// Writes the edits of the mapping parameter panel into the mapping parameter of the variable and
/// stores it again. A variable without a mapping parameter takes no edits.
/// </summary>
public sealed class MappingParameterComponent : IMappingParameterComponent
{
    private readonly IMappingParameterPresenter _presenter;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IVariableManager _variableManager;
    private readonly IValidateTextByCodePageService _validateTextByCodePage;

    internal MappingParameterComponent(IMappingParameterPresenter presenter, IMappingParameterRepository mappingParameterRepository,
        IVariableManager variableManager, IValidateTextByCodePageService validateTextByCodePage)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
        _validateTextByCodePage = validateTextByCodePage ?? throw new ArgumentNullException(nameof(validateTextByCodePage));
    }

    public void ShowPropertiesByVariableUId(Guid variableUId)
    {
        // The panel shows properties only when both a mapping parameter exists and the variable
        // descriptor is a BaseVariableInfo, whose type the presenter needs.
        var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
        if (parameter == null || _variableManager.GetVariableDescriptor(variableUId) is not BaseVariableInfo variable)
        {
            _presenter.ShowEmptyPropeties();
            return;
        }

        // Stored enumeration names are handed over with their position as order, the same
        // numbering ChangeMappingType gives them.
        _presenter.ShowMappingParameterProperties(parameter, variableUId, variable.TypeVariable,
            _mappingParameterRepository.LoadUniqueParameterPaths(), ToEnumValues(parameter.EnumValues));
    }

    public void ChangeName(string name, Guid variableUId)
    {
        // The name is validated before the parameter is loaded, so a name that fails validation
        // never reaches the stored parameter.
        _validateTextByCodePage.Validate(name);
        Change(variableUId, parameter => parameter.Name = name);
    }

    /// <summary>
    /// A blank text takes the limit away.
    /// </summary>
    public void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter) =>
        Change(variableUId, parameter => parameter.MinValue = ParseLimit(minimum, parameter, formatter));

    /// <summary>
    /// A blank text clears the upper limit, just as a blank minimum clears the lower.
    /// </summary>
    public void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter) =>
        Change(variableUId, parameter => parameter.MaxValue = ParseLimit(maximum, parameter, formatter));

    /// <summary>
    /// Only Visibility.Yes makes the parameter visible; any other value hides it.
    /// </summary>
    public void ChangeVisible(Visibility visibility, Guid variableUId) =>
        Change(variableUId, parameter => parameter.IsVisible = visibility == Visibility.Yes);

    public void ChangeEditableByNetwork(Editable editable, Guid variableUId) =>
        Change(variableUId, parameter => parameter.IsEditable = editable == Editable.Yes);

    public void ChangeArchivable(bool archivable, Guid variableUId) =>
        Change(variableUId, parameter => parameter.IsArchivable = archivable);

    /// <summary>
    /// A type the variable does not take leaves the one it has. An enumeration takes the values
    /// of the list, and its limits run from the first value to the last.
    /// </summary>
    public MappingTypeEnum ChangeMappingType(MappingTypeEnum mappingType, Guid variableUId, List<(ushort value, string name)> enumValues,
        IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel)
    {
        var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
        if (parameter == null)
        {
            // With no parameter the requested type is echoed back, and nothing is stored or
            // refreshed.
            return mappingType;
        }

        try
        {
            parameter.MappingType = mappingType;
        }
        catch (InvalidOperationException)
        {
            // The setter throws InvalidOperationException for a type the variable cannot take; the
            // current type is returned, and the parameter is neither stored nor refreshed.
            return parameter.MappingType;
        }

        // A null list counts as empty, which clears both limits of an enumeration.
        var values = enumValues ?? new List<(ushort value, string name)>();
        if (mappingType == MappingTypeEnum.Enum)
        {
            // Names are sorted by their value and the values dropped, so the position becomes the
            // value. For example, (5,"B") and (2,"A") become ["A","B"], with limits 0 and 1.
            parameter.EnumValues = values.OrderBy(item => item.value).Select(item => item.name).ToList();
            // Limits are parsed in the parameter's data type, from "0" up to count minus one.
            parameter.MinValue = values.Count > 0 ? formatter.Parse("0", parameter.DataType) : null;
            parameter.MaxValue = values.Count > 0 ? formatter.Parse((values.Count - 1).ToString(CultureInfo.InvariantCulture), parameter.DataType) : null;
        }

        // The parameter is stored before the refresh. Convert.ToString turns a null limit into an
        // empty string, and the view gets the values in the order passed in, not sorted.
        _mappingParameterRepository.Store(variableUId, parameter);
        refreshViewModel?.RefreshByMappingType(MappingParameterTranslator.From(parameter.MappingType),
            Convert.ToString(parameter.MinValue, CultureInfo.InvariantCulture), Convert.ToString(parameter.MaxValue, CultureInfo.InvariantCulture),
            values.Select(item => (item.value, item.name)).ToList());
        // The type actually held by the parameter is returned.
        return parameter.MappingType;
    }

    public string ChangePath(string path, Guid variableUId)
    {
        // A null path is stored as empty text, and surrounding spaces are trimmed.
        var newPath = path?.Trim() ?? string.Empty;
        Change(variableUId, parameter => parameter.Path = newPath);
        // The trimmed path is returned even when the variable has no mapping parameter.
        return newPath;
    }

    public void ChangeEnumValues(IEnumerable<(ushort value, string name)> enumValues, Guid variableGuid, IVariableTypeFormatter formatter,
        IRefreshMappingParameterViewModel refreshViewModel)
    {
        // Names are ordered by value and the values dropped; a null sequence gives an empty list.
        // Each name is validated before the parameter is changed.
        var values = enumValues?.OrderBy(item => item.value).Select(item => item.name).ToList() ?? new List<string>();
        values.ForEach(_validateTextByCodePage.Validate);
        var parameter = Change(variableGuid, item => item.EnumValues = values);
        // The view's range is refreshed only for an enumeration with at least one name; three
        // names give "0" to "2". The parameter's own limits are not set here.
        if (parameter?.MappingType == MappingTypeEnum.Enum && values.Count > 0)
        {
            refreshViewModel?.RefreshByEnumValues("0", (values.Count - 1).ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Returns the stored parameter, or null when the variable has none, so callers can check what
    /// was changed.
    /// </summary>
    private MappingParameter Change(Guid variableUId, Action<MappingParameter> change)
    {
        var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
        if (parameter == null)
        {
            return null;
        }

        change(parameter);
        _mappingParameterRepository.Store(variableUId, parameter);
        return parameter;
    }

    /// <summary>
    /// Whitespace or null text gives a null limit, which removes it; any other text is parsed in
    /// the parameter's data type.
    /// </summary>
    private static object ParseLimit(string text, MappingParameter parameter, IVariableTypeFormatter formatter) =>
        string.IsNullOrWhiteSpace(text) ? null : formatter.Parse(text, parameter.DataType);

    /// <summary>
    /// Each name is paired with its index as order, e.g. ["A","B"] gives (0,"A") and (1,"B"); null
    /// gives an empty list.
    /// </summary>
    private static IEnumerable<(ushort Order, string Value)> ToEnumValues(IEnumerable<string> values) =>
        (values ?? Enumerable.Empty<string>()).Select((value, index) => ((ushort)index, value)).ToList();
}
