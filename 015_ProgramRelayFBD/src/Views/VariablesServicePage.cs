/*
 * Shows service variables in a tree list where they can only be selected. The constructor fills
 * the tree from the view model and binds SelectedVariable two-way to the view model's
 * SelectedVariableDescription. Tree notifications with code 11 write the clicked node's Tag into
 * SelectedVariable. The setter selects the matching node and raises SelectedVariableChanged, which
 * WinForms binding uses to push the value back to the view model. Most IVariablesTablePage members
 * return fixed answers, because the page does not edit, copy or validate variables.
 */
using MVP;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.LowLevelStructures;

namespace ProgramRelayFBD.Views
{
  /// <summary>
  /// Класс страницы для работы с переменными
  /// </summary>
  public class VariablesServicePage : UserControl, IVariablesTablePage
  {
    #region Члены

    /// <summary>
    /// Код уведомления об изменении выделения в дереве
    /// </summary>
    private const int SelectionChangedNotifyCode = 11;

    /// <summary>
    /// Stays null when the parameterless constructor is used alone, so most members then fail on
    /// it.
    /// </summary>
    private readonly IVariableCollectionViewModel _viewModel;

    private IContainer components;

    private NTreeList nTreeList1;

    /// <summary>
    /// Set while the setter changes the tree selection, so its own notifications are not handled
    /// </summary>
    private bool _isSelectingNode;

    #endregion

    #region Конструкторы

    /// <summary>
    /// Конструктор класса страницы для работы с переменными
    /// </summary>
    public VariablesServicePage()
    {
      InitializeComponent();

      nTreeList1.Columns.AddRange(new[] {
        new NTreeListColumn { Header = {Text = Resources.String170} },
        new NTreeListColumn { Header = {Text = Resources.VariableType } },
      });
    }
    
    /// <summary>
    /// Конструктор класса страницы для работы с переменными
    /// </summary>
    /// <param name="viewModel"></param>
    internal VariablesServicePage(IVariableCollectionViewModel viewModel) : this()
    {
      _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
      // Created only here, so Dispose must tolerate components being null after the parameterless
      // constructor.
      components = new System.ComponentModel.Container();

      nTreeList1.NotesStyle = TreeListNodeNotesStyle.None;

      // The nodes are built against the column array, so this has to run after the parameterless
      // constructor has added both columns.
      nTreeList1.Nodes.AddRange(_viewModel.GetTreeNodes(nTreeList1.Columns.ToArray()).ToArray());

      nTreeList1.SelectionMode = ItemSelectionMode.MultiSelection;
      
      // Привязка данных
      var bindingSource = new BindingSource(components) {viewModel};
      // With OnPropertyChanged mode, the binding pushes a new SelectedVariable to the view model
      // whenever the SelectedVariableChanged event fires, following the Name + Changed convention.
      DataBindings.Add(BaseViewModel.GetPropertyName(() => SelectedVariable), bindingSource, "SelectedVariableDescription",
        false, DataSourceUpdateMode.OnPropertyChanged);
      this.ReadBindingsOnPropertyChanged((INotifyPropertyChanged)viewModel);
      nTreeList1.ItemNotify += OnTreeListItemNotify;
    }

    private void OnTreeListItemNotify(object sender, NLightUIItemNotifyData data)
    {
      // The flag skips notifications caused by the setter's own deselect/select loop, so that loop
      // does not re-enter SelectedVariable.
      if(data.NotifyCode == SelectionChangedNotifyCode && !_isSelectingNode)
      {
        // A node whose Tag is not a decorator passes null to the setter.
        SelectedVariable = data.Sender.Tag as VariableInfoBaseDecorator;
      }
    }

    #endregion

    #region Методы

    public void SetCurrentVariable(BaseVariableInfo variableInfo)
    {
      // For this reference type, default is null, so a null argument is ignored.
      if(variableInfo == default)
        return;

      // Uses object.Equals, so the variable type's own equality decides the match. If nothing
      // matches, the selection is left unchanged.
      var variable = _viewModel.GetVariableDecorators().FirstOrDefault(item => Equals(item.InfoVariable, variableInfo));
      if(variable != null)
      {
        _viewModel.SelectedVariableDescription = variable;
      }
    }

    public bool ContainsVariable(Guid variableInfoUId)
    {
      if(variableInfoUId == default)
        return false;

      // An empty Guid was already rejected above, so only real ids are looked up.
      var hasVariable = _viewModel.GetVariableDecorators().Any(item => Equals(item.InfoVariable.UniqueId, variableInfoUId));
      return hasVariable;
    }

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    /// <param name="disposing">Освобождать управляемые ресурсы</param>
    protected override void Dispose(bool disposing)
    {
      if(disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      nTreeList1 = new NTreeList();
      SuspendLayout();
      nTreeList1.Dock = DockStyle.Fill;
      nTreeList1.Location = new System.Drawing.Point(0, 0);
      nTreeList1.Name = "nTreeList1";
      nTreeList1.ShowRowHeader = false;
      nTreeList1.Size = new System.Drawing.Size(695, 378);
      nTreeList1.TabIndex = 0;
      nTreeList1.Text = "nTreeList1";
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(nTreeList1);
      Name = "SelectVariablePage";
      Size = new System.Drawing.Size(695, 378);
      ResumeLayout(false);
    }
    
    #endregion

    #region Свойства

    public VariableInfoBaseDecorator SelectedVariableDecorator => _viewModel.SelectedVariableDescription;
    
    [Bindable(true, BindingDirection.TwoWay)]
    public VariableInfoBaseDecorator SelectedVariable
    {
      get
      {
        
        // In multi-selection mode, only the first selected node counts.
        var currentNode = nTreeList1.SelectedNodes.FirstOrDefault();
        if(currentNode == null)
        {
          return EmptyVariableDecorator.Instance;
        }

        // Never returns null. With no selection, or a Tag that is not a decorator, the getter
        // returns the shared empty decorator.
        return currentNode.Tag as VariableInfoBaseDecorator ?? EmptyVariableDecorator.Instance;
      }
      set
      {
        // Matches by reference across the whole tree, so the value must be the same decorator
        // instance that was put in a node's Tag.
        var node = nTreeList1.Nodes.GetAllTreeNodes().FirstOrDefault(item => ReferenceEquals(item.Tag, value));
        // A node that is already selected is left alone. The event below is still raised.
        if(node != null && !node.Selected)
        {
          _isSelectingNode = true;
          try
          {
            // The loop copies the selected nodes first, because clearing Selected changes the
            // collection being iterated.
            foreach(var selectedNode in nTreeList1.SelectedNodes.ToArray())
            {
              selectedNode.Selected = false;
            }
            node.Selected = true;
          }
          finally
          {
            _isSelectingNode = false;
          }
        }

        // Raised on every set, even when no node matched, so the binding always writes back.
        SelectedVariableChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public string Title { get; set; }
    public string PageId => nameof(VariablesServicePage);
    public VariableMetaType VariableMetaType => VariableMetaType.Service;
    public VariablePageMode PageMode => VariablePageMode.SelectOnly;
    public IEnumerable<BaseVariableInfo> PageVariables => _viewModel.GetVariableDecorators().Select(t => t.InfoVariable);
    public bool IsInitialized { get; set; }
    public bool IsOkButtonEnabled => true;
    public event EventHandler SelectedVariableChanged;
    /// <summary>
    /// Empty accessors drop subscribers, so handlers attached here are never called.
    /// </summary>
    public event EventHandler EnterPressed
    {
      add
      {
      }
      remove
      {
      }
    }
    public event EventHandler VariablesTableReinitialized;
    /// <summary>
    /// Like EnterPressed, subscriptions are discarded, so no context menu event is ever raised.
    /// </summary>
    public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow
    {
      add
      {
      }
      remove
      {
      }
    }

    #endregion

    #region Реализация IVariablesTablePage

    public NCommand[] GetContextMenuCommands() => new NCommand[0];

    public string GetTitleOwnerWindow()
    {
      return Resources.String548;
    }

    public DataGridView GetDataGrid()
    {
      return null;
    }

    public bool OnClosing()
    {
      return true;
    }

    public bool OnOk()
    {
      return true;
    }

    public void OnActivated()
    {
    }

    public bool HasErrors()
    {
      return false;
    }

    public VariablesPageConfig GetCurrentPageConfig()
    {
      return null;
    }

    public VariablesPageState GetCurrentPageState()
    {
      // If nothing is selected, the id comes from the empty decorator, or falls back to Guid.Empty
      // when that is null.
      return new VariablesPageState
      {
        PageId = PageId,
        SelectedVariableId = SelectedVariableDecorator?.InfoVariable?.UniqueId ?? Guid.Empty,
      };
    }

    /// <summary>
    /// Implemented explicitly and always fails, leaving copyVariableId empty.
    /// </summary>
    bool IVariablesTablePage.TryCopyVariable(Guid sourceVariableInfoUId, out Guid copyVariableId)
    {
      copyVariableId = Guid.Empty;
      return false;
    }

    public bool CanChangeVariableType() => false;
    
    #endregion
    
  }
}
