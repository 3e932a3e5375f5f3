/*
 * Wraps a BaseVariableInfo so a data grid can display and edit it. Getters read straight from the
 * wrapped info. Setters write through only when the value really changes or the info accepts it,
 * and then set IsModified. The string constants match the property names, and
 * IsDefaultValueProperty is used as the grid cell key for the default value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
  sealed class VariableInfoDecorator : VariableInfoBaseDecorator
  {
    internal const string NameVariableProperty = "NameVariable";
    internal const string TypeVariableProperty = "TypeVariable";
    internal const string IsRetainProperty = "IsRetain";
    internal const string IsDefaultValueProperty = "DefaultValueAsString";
    internal const string IsAccessToVariableProperty = "IsAccessToVariable";

    readonly NDataGridView _dataGrid;
    readonly BaseVariableInfo _infoVariable;
    public override BaseVariableInfo InfoVariable
    {
      get { return _infoVariable; }
    }

    public string NameVariable
    {
      get { return _infoVariable.NameVariable; }
      set
      {
        // Culture-sensitive comparison: an equal name neither raises the change notification nor
        // marks the variable modified.
        if (string.Equals(_infoVariable.NameVariable, value, StringComparison.CurrentCulture))
          return;
        _infoVariable.NameVariable = value;
        OnNameVariableChanged();
        IsModified = true;
      }
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    public VariableType TypeVariable
    {
      get { return _infoVariable.TypeVariable; }
      set
      {
        // A type change the info refuses is ignored silently, leaving IsModified unchanged.
        if (!_infoVariable.CanChangeVariableType(value))
          return;
        _infoVariable.TypeVariable = value;
        IsModified = true;
      }
    }
    [BrowsableOfRetain(),
     MyDescription("String347"),
     MyCategory("String55"),
     MyDisplayName("String346"),
     TypeConverter(typeof(BooleanConverter))]
    public bool IsRetain
    {
      get { return _infoVariable.IsRetain; }
      set
      {
        if (_infoVariable.IsRetain == value)
          return;
        _infoVariable.IsRetain = value;
        IsModified = true;
        // The default-value cell in the current row is editable only while retain is on. With no
        // current row, only the model changes.
        var row = _dataGrid.CurrentRow;
        if (row == null)
          return;
        var cell = row.Cells[IsDefaultValueProperty];
        cell.ReadOnly = !value;
      }
    }
    [MyDisplayName("String260"),
     MyDescription("String261")]
    public string DefaultValueAsString
    {
      get { return _infoVariable.DefaultValue.Value.ToString(); }
      set
      {
        // A rejected value throws OverflowException whose message, separated by <br/> markup,
        // includes the allowed range. IsModified stays unchanged.
        if (!_infoVariable.DefaultValue.SetValue(value))
          throw new OverflowException(Resources.String173 + "<br/>"+
            "<br/>"+
            string.Format(Resources.String331, _infoVariable.DefaultValue.GetRangeToString()));
        IsModified = true;
      }
    }
    [MyDisplayName("String544")]
    public string IsUsedAsString
    {
      get
      {
        // True as soon as the variable has at least one reference.
        var isUsed = _infoVariable.GetReferences().Any(item=>true);
        return isUsed ? Resources.String175 : Resources.String176;
      }
    }

    [MyDisplayName("String46")]
    public string Comment
    {
      get { return _infoVariable.Comment; }
      set
      {
        if (string.Equals(_infoVariable.Comment,value,StringComparison.CurrentCulture))
          return;
        _infoVariable.Comment = value;
        IsModified = true;
      }
    }
    internal VariableInfoDecorator(BaseVariableInfo info, NDataGridView dataGrid)
    {
      _dataGrid = dataGrid;
      _infoVariable = info;
    }
  }
}
