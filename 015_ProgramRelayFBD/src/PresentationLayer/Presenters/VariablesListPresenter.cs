/*
 * Shows the variables of a set of variable managers as a filterable tree list, and the document
 * references of the selected variable in a second list. SetManagers, which needs View set first,
 * fills two dictionaries keyed by each variable's UniqueId: descriptors in _variables and tree
 * nodes in _nodes, and both must stay in step. Manager add and remove events, descriptor name and
 * type events, and the selected variable's reference events keep the nodes, icons and reference
 * list current. Filtering only changes which stored nodes sit in the view. Nodes are disposed when
 * their variable is removed or in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using MvpWmsSync = MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using IVariableDescriptor = Jalmenex.ProgrammableRelay.IVariableDescriptor;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    internal class VariablesListPresenter : MvpWmsSync.BaseViewModel, IDisposable
    {
        /// <summary>
        /// Selecting a node rebuilds the reference list for that node's variable and moves the
        /// ReferencesChanged subscription to it.
        /// </summary>
        public NTreeNode SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                // Nodes whose Tag is not a BaseVariableInfo are ignored, so the previous selection
                // and reference list stay in place.
                var info = value.Tag as BaseVariableInfo;

                if (info == null) return;

                // The previous variable is detached first so that only the selected variable can
                // refresh the reference list.
                UnregisterCurrentVariable();
                _selectedVariable = value;
                _view.RefencesView.Nodes.Clear();
                _view.RefencesView.Nodes.AddRange(GetReferences(info).Select(CreateReference).ToArray());
                info.ReferencesChanged += OnReferencesChanged;
                // The title template receives the node text, or an empty string when there is
                // none.
                ReferencesTitle = string.Format(ProgramRelayFBD.Properties.Resources.VariableReferencesListTitle,
                    _selectedVariable?.Text ?? "");
                // Listeners are told after the reference list was replaced, so they see its new
                // count.
                FireNodesCountChanged();
            }
        }

        private void UnregisterCurrentVariable()
        {
            if (_selectedVariable != null)
            {
                ((BaseVariableInfo)_selectedVariable?.Tag).ReferencesChanged -= OnReferencesChanged;
            }
        }

        /// <summary>
        /// Only nodes tagged with a document reference scroll to an element; a null node or any
        /// other tag does nothing.
        /// </summary>
        public void ScrollToReference(TreeNode node)
        {
            VariableReferenceFromDocument document;
            if ((document = node?.Tag as VariableReferenceFromDocument) != null)
            {
                _focusFacade.ScrollToElement(document.Element);
            }
        }

        public string FilterValue
        {
            get { return _filterValue; }

            // A non-empty value enables clearing. The shown nodes are then re-filtered from the
            // stored set before CanClearFilter is announced.
            set
            {
                _filterValue = value;
                _canClearFilter = !string.IsNullOrEmpty(value);
                FilterNodes();
                OnPropertyChanged("CanClearFilter");
            }
        }

        public bool CanClearFilter => _canClearFilter;

        public void ClearFilter() => FilterValue = string.Empty;

        /// <summary>
        /// Starts empty so that the first SetManagers call has no handlers to detach.
        /// </summary>
        private IEnumerable<IVariableManager> _managers = Enumerable.Empty<IVariableManager>();

        public event EventHandler NodesCountChanged;

        /// <summary>
        /// The title starts as the template filled with an empty name, and SetManagers resets it to
        /// the same value.
        /// </summary>
        private string _referencesTitle =
            string.Format(ProgramRelayFBD.Properties.Resources.VariableReferencesListTitle, string.Empty);

        public string ReferencesTitle
        {
            get { return _referencesTitle; }
            private set
            {
                _referencesTitle = value;
                OnPropertyChanged("ReferencesTitle");
            }
        }

        public IVariablesListView View
        {
            get
            {
                return _view;
            }
            // The view can be set once: a second assignment throws InvalidOperationException and
            // null throws ArgumentNullException. Its item notifications drive tooltips and
            // selection.
            set
            {
                if (_view != null) throw new InvalidOperationException(nameof(_view));

                _view = value ?? throw new ArgumentNullException(nameof(IVariablesListView));
                _view.VariablesView.ItemNotify += OnVariablesViewItemNotify;
            }
        }

        /// <summary>
        /// Both dependencies are required. The dictionaries stay empty until SetManagers fills
        /// them.
        /// </summary>
        public VariablesListPresenter(IScrollToElementFacade focusFacade, IVariableSelectEditDialogService editVariable)
        {
            _focusFacade = focusFacade ?? throw new ArgumentNullException(nameof(focusFacade));
            _editVariable = editVariable ?? throw new ArgumentNullException(nameof(editVariable));
            _variables = new Dictionary<Guid, CommonVariableDescriptor>();
            _nodes = new Dictionary<Guid, NTreeNode>();
        }


        #region Methods

        /// <summary>
        /// Replaces the whole variable set. Handlers on the old managers are detached, both
        /// dictionaries and both views are cleared, and the reference title is reset before the new
        /// managers are subscribed and read.
        /// </summary>
        internal void SetManagers(IEnumerable<IVariableManager> managers)
        {
            if (_view == null) throw new InvalidOperationException(nameof(_view));

            foreach (var m in _managers)
            {
                m.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
                m.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
            }

            _variables.Clear();
            _nodes.Clear();
            _view.VariablesView.Nodes?.Clear();
            _view.RefencesView.Nodes?.Clear();
            FireNodesCountChanged();
            ReferencesTitle = string.Format(ProgramRelayFBD.Properties.Resources.VariableReferencesListTitle, string.Empty);


            // Materialized once, so later enumeration here and in the event handlers sees the same
            // managers.
            _managers = managers.ToList();

            foreach (var m in _managers)
            {
                m.VariablesInfoAdded += VariableManagerOnVariablesInfoAdded;
                m.VariableInfoRemoved += VariableManagerOnVariableInfoRemoved;
            }

            // Each manager's variables, except the shared EmptyVariableInfo instance, are wrapped
            // in descriptors that report name and type changes. ToDictionary throws
            // ArgumentException if two managers yield the same UniqueId.
            _variables = _managers
                .SelectMany(doc => doc.GetVariables(null).Where(desc => desc != EmptyVariableInfo.Instance).Select(desc =>
                                                                                                                   {
                                                                                                                       var cvd = new CommonVariableDescriptor(desc);
                                                                                                                       cvd.NameChanged += OnVariableNameChanged;
                                                                                                                       cvd.InfoVariable.TypeChanged += OnVariableTypeChanged;
                                                                                                                       return cvd;
                                                                                                                   })
                )
                .ToDictionary(desc => desc.InfoVariable.UniqueId, desc => desc);

            // Nodes reuse the variable keys, so one Guid finds both the descriptor and its node.
            _nodes = _variables.ToDictionary(v => v.Key, v => CreateNode(v.Value));
            // With no filter every node is added; otherwise the current filter is applied.
            if (string.IsNullOrEmpty(_filterValue))
            {
                _view.VariablesView.Nodes.AddRange(_nodes.Values.ToArray());
            }
            else
            {
                FilterNodes();
            }
        }

        /// <summary>
        /// Only the selection setter subscribes this handler, so it always serves the selected
        /// variable. The list is rebuilt between BeginUpdate and EndUpdate so it redraws once
        /// rather than once per node.
        /// </summary>
        private void OnReferencesChanged(object sender, EventArgs eventArgs)
        {
            _view.RefencesView.BeginUpdate();
            _view.RefencesView.Nodes.Clear();
            _view.RefencesView.Nodes.AddRange(
                                              GetReferences((BaseVariableInfo)_selectedVariable.Tag)
                                                  .Select(CreateReference).ToArray()
                                              );

            _view.RefencesView.EndUpdate();
            FireNodesCountChanged();
        }

        /// <summary>
        /// Notify code 7 sets the sending node's tooltip caption to the variable description. Code
        /// 11 makes the sending node the selection. Other codes are ignored.
        /// </summary>
        private void OnVariablesViewItemNotify(object sender, NLightUIItemNotifyData data)
        {
            switch (data.NotifyCode)
            {
                case 7:
                    {
                        var node = ((NTreeNode) data.Sender);
                        node.TooltipInfo = new NTooltipInfo
                        {
                            CaptionText = ((BaseVariableInfo)node.Tag).Description
                        };
                    }
                    break;
                case 11:
                    SelectedVariable = (NTreeNode) data.Sender;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Each node gets its own menu with a single edit command. The command's Tag carries the
        /// variable info, which OnEditCommandClick reads back.
        /// </summary>
        private NContextMenu CreateContextMenu(CommonVariableDescriptor variable)
        {
            var menu = new NContextMenu();

            var imageList = new ImageList();

            imageList.Images.Add(Resources.VariablesTable_16);

            var editCommand = new NCommand(new NCommandProperties()
                                           {
                                               Text = Resources.EditVariable,
                                               ImageList = imageList,
                                               Tag = variable.InfoVariable,
                                               ImageIndex = 0
                                           });
            editCommand.Click += OnEditCommandClick;

            menu.Commands.Add(editCommand);

            return menu;
        }

        /// <summary>
        /// Opens the select and edit dialog for the variable stored in the command's Tag. The
        /// decorator it returns is not used here.
        /// </summary>
        private void OnEditCommandClick(object sender, CommandEventArgs commandEventArgs)
        {
            NCommand command;
            if ((command = sender as NCommand) != null)
            {
                BaseVariableInfo variableInfo;
                if ((variableInfo = command.Properties.Tag as BaseVariableInfo) != null)
                {
                    VariableInfoBaseDecorator newDecorator;
                    _editVariable.SelectVariableFromCurrentDocument(variableInfo, out newDecorator, string.Empty);
                }
            }
        }

        /// <summary>
        /// Keeps the node text in step with a rename. With an active filter the node's visibility
        /// is checked again: the node is added when the filter matches by NameVariable and it is
        /// not yet shown, and it is removed when it is shown but no longer matches.
        /// </summary>
        private void OnVariableNameChanged(object sender, StringEventArgs stringEventArgs)
        {
            var desc = sender as CommonVariableDescriptor;
            NTreeNode node;
            if (desc != null && _nodes.TryGetValue(desc.InfoVariable.UniqueId, out node))
            {
                node.Text = desc.InfoVariable.NameVariable;
                if (string.IsNullOrEmpty(_filterValue)) return;
                var inParent = _view.VariablesView.Nodes.Contains(node);
                if (desc.FilterByString(_filterValue) && desc.FilteredBy.Contains("NameVariable"))
                {
                    if (!inParent)
                    {
                        _view.VariablesView.Nodes.Add(node);
                    }
                }
                else
                {
                    if (inParent)
                    {
                        _view.VariablesView.Nodes.Remove(node);
                    }
                }
            }
        }

        /// <summary>
        /// The sender is the variable info, not the descriptor, so the lookup uses its own
        /// UniqueId. Only the icon changes.
        /// </summary>
        private void OnVariableTypeChanged(object sender, EventArgs e)
        {
            var desc = sender as BaseVariableInfo;
            NTreeNode node;
            if (desc != null && _nodes.TryGetValue(desc.UniqueId, out node))
            {
                node.Image = VariableTypeToImage(desc.TypeVariable);
            }
        }

        /// <summary>
        /// Ids found in neither dictionary are ignored. The descriptor's handlers are detached
        /// before it is disposed, so no further events reach this presenter.
        /// </summary>
        private void VariableManagerOnVariableInfoRemoved(object o, Guid guid)
        {
            if (_variables.ContainsKey(guid))
            {
                var desc = _variables[guid];
                desc.NameChanged -= OnVariableNameChanged;
                desc.InfoVariable.TypeChanged -= OnVariableTypeChanged;
                desc.InfoVariable.ReferencesChanged -= OnReferencesChanged;
                desc.Dispose();
                _variables.Remove(guid);
            }
            if (_nodes.ContainsKey(guid))
            {
                var node = _nodes[guid];
                if (_view.VariablesView.Nodes.Contains(node))
                {
                    _view.VariablesView.Nodes.Remove(node);
                }
                // The selection is cleared only when the removed variable is the selected one.
                if (_selectedVariable == node)
                {
                    UnregisterCurrentVariable();
                    _selectedVariable = null;
                }
                // The node is disposed only after it has left the view and the selection.
                node.Dispose();
                _nodes.Remove(guid);
            }

        }

        /// <summary>
        /// The node is tagged with the variable info, which the selection, tooltip and type
        /// handlers rely on. Its tooltip starts as the name, and notify code 7 later replaces it
        /// with the description.
        /// </summary>
        private NTreeNode CreateNode(CommonVariableDescriptor desc)
        {
            var result = new NTreeNode();
            result.Text = desc.InfoVariable.NameVariable;
            result.Tag = desc.InfoVariable;
            result.Image = VariableTypeToImage(desc.InfoVariable.TypeVariable);
            // Image size 16 by 16.
            result.ImageSize = new Nevron.GraphicsCore.NSize(16, 16);
            result.TooltipInfo = new NTooltipInfo
            {
                CaptionText = desc.InfoVariable.NameVariable
            };
            result.ContextMenu = CreateContextMenu(desc);
            return result;
        }

        /// <summary>
        /// Word, Int16 and Int32 share the integer icon. Boolean and any other type get the boolean
        /// icon.
        /// </summary>
        private Image VariableTypeToImage(VariableType type)
        {
            switch (type)
            {
                case VariableType.Boolean:
                    return Resources.BooleanVariable_16;
                case VariableType.Word:
                case VariableType.Int16:
                case VariableType.Int32:
                    return Resources.IntegerVariable_16;
                case VariableType.Float:
                    return Resources.FloatVariable_16;
                default:
                    return Resources.BooleanVariable_16;
            }
        }

        /// <summary>
        /// Reference rows are plain TreeNodes labeled with the reference path and drawn in blue (0,
        /// 0, 238). The Tag lets ScrollToReference find the element.
        /// </summary>
        private static TreeNode CreateReference(VariableReferenceFromDocument r)
        {
            return new TreeNode(r.GetPath())
            {
                Tag = r,
                ForeColor = Color.FromArgb(0, 0, 238)
            };
        }

        /// <summary>
        /// For each added id, every manager is asked for a descriptor, and OfType keeps only
        /// BaseVariableInfo results, which drops nulls. Indexer assignment overwrites an existing
        /// entry for the same id instead of throwing as in SetManagers. The node is shown when
        /// there is no filter or when the filter matches by NameVariable.
        /// </summary>
        private void VariableManagerOnVariablesInfoAdded(object o, IEnumerable<Guid> enumerable)
        {
            foreach (var desc in enumerable.SelectMany(
                                                       en => _managers.Select(man => man.GetVariableDescriptor(en))
                                                                      .OfType<BaseVariableInfo>()
                                                                      .Select(desc =>
                                                                              {
                                                                                  var cvd =
                                                                                      new CommonVariableDescriptor(desc);
                                                                                  cvd.NameChanged += OnVariableNameChanged;
                                                                                  cvd.InfoVariable.TypeChanged +=
                                                                                      OnVariableTypeChanged;
                                                                                  return cvd;
                                                                              })))
            {
                var id = desc.InfoVariable.UniqueId;
                _variables[id] = desc;
                var node = CreateNode(desc);
                _nodes[id] = node;
                if (string.IsNullOrEmpty(_filterValue) ||
                    (desc.FilterByString(_filterValue) && desc.FilteredBy.Contains("NameVariable")))
                    _view.VariablesView.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Only references of type VariableReferenceFromDocument are kept; all other kinds are
        /// dropped.
        /// </summary>
        private IEnumerable<VariableReferenceFromDocument> GetReferences(BaseVariableInfo variable)
        {
            return variable.GetReferences().OfType<VariableReferenceFromDocument>();
        }

        /// <summary>
        /// Rebuilds the view from the stored nodes without creating new ones. A descriptor is shown
        /// when FilterByString accepts it and it either lists no matched fields or lists
        /// NameVariable among them. Suspend and Resume wrap the rebuild, and Invalidate forces a
        /// repaint.
        /// </summary>
        private void FilterNodes()
        {
            _view.VariablesView.Suspend();
            _view.VariablesView.Nodes.Clear();

            var nodes =
                _variables.Values.Where(v => v.FilterByString(_filterValue))
                    .Where(v => !v.FilteredBy.Any() || v.FilteredBy.Any(f => f.Equals(nameof(IVariableDescriptor.NameVariable))))
                    .Select(v => _nodes[v.InfoVariable.UniqueId]).ToArray();
            _view.VariablesView.Nodes.AddRange(nodes);

            _view.VariablesView.Resume();
            _view.VariablesView.Invalidate();
        }

        /// <summary>
        /// Raised after either list is replaced; no data is passed with it.
        /// </summary>
        private void FireNodesCountChanged() => NodesCountChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Detaches every handler this presenter added to descriptors and managers, then disposes
        /// the descriptors and the nodes.
        /// </summary>
        public void Dispose()
        {
            foreach (var v in _variables.Values)
            {
                v.NameChanged -= OnVariableNameChanged;
                v.InfoVariable.TypeChanged -= OnVariableTypeChanged;
                v.InfoVariable.ReferencesChanged -= OnReferencesChanged;
                v.Dispose();
            }

            foreach (var m in _managers)
            {
                m.VariablesInfoAdded -= VariableManagerOnVariablesInfoAdded;
                m.VariableInfoRemoved -= VariableManagerOnVariableInfoRemoved;
            }

            _variables.Clear();

            foreach (var node in _nodes.Values)
            {
                node.Dispose();
            }

            _nodes.Clear();
        }

        #endregion

        #region Dependencies

        private readonly IScrollToElementFacade _focusFacade;
        private readonly IVariableSelectEditDialogService _editVariable;
        /// <summary>
        /// Both dictionaries are keyed by the variable's UniqueId, and _nodes holds every node,
        /// including those the filter hides.
        /// </summary>
        private Dictionary<Guid, CommonVariableDescriptor> _variables;
        private Dictionary<Guid, NTreeNode> _nodes;
        private IVariablesListView _view;
        
        #endregion

        /// <summary>
        /// The node whose variable feeds the reference list. It is null before any selection and
        /// after the selected variable is removed.
        /// </summary>
        private NTreeNode _selectedVariable;
        private string _filterValue;
        private bool _canClearFilter;
    }
}
