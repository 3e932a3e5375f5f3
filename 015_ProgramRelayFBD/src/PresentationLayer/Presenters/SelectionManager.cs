using System;
using System.ComponentModel;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    /// <summary>
    /// Keeps the header check box of a component list and the choice of its components in step:
    /// the header chooses or clears every component that the list shows, and a component chosen
    /// or cleared one by one sets the header to all, none or some.
    /// </summary>
    public sealed class SelectionManager<T> where T : class, IComponentDescription
    {
        private readonly ISelectionHeaderView _view;
        private readonly SourceList<T> _components;
        private bool _isApplyingHeader;

        public SelectionManager(ISelectionHeaderView view, SourceList<T> components)
        {
            _view = view ?? throw new ArgumentNullException(nameof(view));
            _components = components ?? throw new ArgumentNullException(nameof(components));
            _view.SelectionHeaderChanged += OnSelectionHeaderChanged;
        }

        public void SubscribeToSelectionEvent(T component)
        {
            if (component is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnComponentPropertyChanged;
            }
        }

        public void UnSubscribeToSelectionEvent(T component)
        {
            if (component is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= OnComponentPropertyChanged;
            }
        }

        private void OnSelectionHeaderChanged(object sender, EventArgs e)
        {
            var isSelected = _view.CheckState == true;
            _isApplyingHeader = true;
            try
            {
                foreach (var component in _components)
                {
                    component.IsSelected = isSelected;
                }
            }
            finally
            {
                _isApplyingHeader = false;
            }
        }

        private void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isApplyingHeader || e.PropertyName != nameof(IComponentDescription.IsSelected))
            {
                return;
            }

            var selectedCount = _components.Count(component => component.IsSelected);
            _view.CheckState = selectedCount == 0 ? false : selectedCount == _components.Count ? true : null;
        }
    }
}
