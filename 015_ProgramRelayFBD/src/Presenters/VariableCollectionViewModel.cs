using System.Collections.Generic;
using System.Linq;
using MVP;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Модель списка переменных для выбора: переменные показываются в порядке, в котором переданы.
    /// </summary>
    internal class VariableCollectionViewModel : BaseViewModel, IVariableCollectionViewModel
    {
        private readonly List<VariableInfoBaseDecorator> _decorators;
        private VariableInfoBaseDecorator _selectedVariableDescription = EmptyVariableDecorator.Instance;

        public VariableCollectionViewModel(IEnumerable<VariableInfoBaseDecorator> decorators)
        {
            _decorators = decorators.ToList();
        }

        public VariableInfoBaseDecorator SelectedVariableDescription
        {
            get => _selectedVariableDescription;
            set
            {
                var selected = value ?? EmptyVariableDecorator.Instance;
                if (ReferenceEquals(_selectedVariableDescription, selected))
                    return;

                _selectedVariableDescription = selected;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// A service variable is described by the device; any other by its comment.
        /// </summary>
        public string Description => _selectedVariableDescription.InfoVariable is ServiceVariableInfo serviceVariable
            ? serviceVariable.VariableDescriptor.Description
            : _selectedVariableDescription.InfoVariable.Comment;

        public IEnumerable<VariableInfoBaseDecorator> GetVariableDecorators() => _decorators;

        /// <summary>
        /// The tree list stand-in has no cells for the columns, so a node shows the name alone.
        /// </summary>
        public IEnumerable<NTreeNode> GetTreeNodes(IList<NTreeListColumn> columns) =>
            _decorators.Select(decorator => new NTreeNode(decorator.InfoVariable.NameVariable) { Tag = decorator }).ToList();
    }
}
