/*
 * Filters a list of component descriptions by free text, component type and category tags, and
 * reports tag counts to listeners. Changing TextFilter or TypeFilter clears the category filters,
 * refilters ManagerComponents and then raises CategoriesChanging. Setting CategoryFilters only
 * refilters. FilterCollection deselects items, applies one combined predicate and syncs the
 * Visible flag of online entities. SelectionManager shares the same ManagerComponents list with
 * the header view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views.CategoryFilterView;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public abstract class ComponentManagerBasePresenter<T> : BaseViewModel where T : class, IComponentDescription
    {
        protected readonly SelectionManager<T> SelectionManager;

        private string _textFilter;
        private ComponentTypesEnum _typeFilter;
        private List<string> _categoryFilters;
        /// <summary>
        /// Defaults to true until a caller sets it otherwise.
        /// </summary>
        private bool _isReadyToInstalling = true;

        public delegate void ComponentsCategoriesHandler(IEnumerable<Category> categories);

        public event ComponentsCategoriesHandler CategoriesChanging;

        public delegate void MetadataSelectedHandler(
            object sender,
            IComponentDescription selectedItemMetaData,
            string descriptionFileName,
            string version);

        public event MetadataSelectedHandler MetaDataSelectedEvent;

        public bool IsFiltering { get; set; }

        public SourceList<T> ManagerComponents { get; set; }

        public virtual string TextFilter
        {
            get { return _textFilter; }
            set
            {
                _textFilter = value;
                OnPropertyChanged("TextFilter");

                // The category list is rebuilt from the new result, so old category choices are
                // dropped before refiltering.
                CategoryFilters.Clear();
                FilterCollection();

                FireCategoriesChanging();
            }
        }

        public virtual List<string> CategoryFilters
        {
            get { return _categoryFilters; }
            set
            {
                _categoryFilters = value;
                OnPropertyChanged("CategoryFilters");

                FilterCollection();
            }
        }

        public virtual string TypeFilter
        {
            get
            {
                // Reverse lookup from enum to display name. An enum value missing from the
                // dictionary yields the default pair, whose key is null.
                return
                    ComponentTypesDictionary.FirstOrDefault(t => t.Value == _typeFilter)
                        .Key;
            }
            set
            {
                // The dictionary indexer throws if the name is not one of ComponentNames.
                _typeFilter = ComponentTypesDictionary[value];
                OnPropertyChanged("TypeFilter");

                CategoryFilters.Clear();
                FilterCollection();
                FireCategoriesChanging();
            }
        }

        public IEnumerable<string> ComponentNames => ComponentTypesDictionary.Keys;

        /// <summary>
        /// Maps display names to component types. The All entry maps to None, which CheckType
        /// treats as matching every component.
        /// </summary>
        protected Dictionary<string, ComponentTypesEnum> ComponentTypesDictionary =
            new()
            {
                {Resources.All, ComponentTypesEnum.None},
                {Resources.Macroes, ComponentTypesEnum.Macroes},
                {Resources.NetDevices, ComponentTypesEnum.NetDevices},
                {Resources.StFunctions, ComponentTypesEnum.StFunctions},
                {Resources.StFunctionBlocks, ComponentTypesEnum.StFunctionBlocks}
            };

        public bool IsReadyToInstalling
        {
            get { return _isReadyToInstalling; }
            set
            {
                _isReadyToInstalling = value;
                OnPropertyChanged(() => IsReadyToInstalling);
            }
        }

        protected ComponentManagerBasePresenter(ISelectionHeaderView view)
        {
            IsFiltering = false;
            _categoryFilters = new List<string>();

            ManagerComponents = new SourceList<T>();

            // ManagerComponents must exist before this line because the selection manager is built
            // on that same list.
            SelectionManager = new SelectionManager<T>(view, ManagerComponents);
        }

        private void FilterCollection()
        {
            try
            {
                // The finally block resets IsFiltering even if Filter or a Visible setter throws.
                IsFiltering = true;

                // Selections are cleared before the list changes, so no hidden item stays
                // selected.
                ClearSelection();

                // All three checks must pass. For example, type StFunctions with text "tim" keeps
                // only StFunctions whose name or description contains "tim".
                ManagerComponents.Filter(
                        c => CheckText(c) && CheckCategory(c) && CheckType(c));

                // First every entity returned by GetOriginalItems is hidden, then only those still
                // enumerated by ManagerComponents are shown again.
                foreach (ComponentManagerOnlineEntity item in ManagerComponents.GetOriginalItems().OfType<ComponentManagerOnlineEntity>())
                {
                    item.Visible = false;
                }

                foreach (ComponentManagerOnlineEntity item in ManagerComponents.OfType<ComponentManagerOnlineEntity>())
                {
                    item.Visible = true;
                }
            }
            finally
            {
                IsFiltering = false;
            }
        }

        private void ClearSelection()
        {
            foreach (var component in ManagerComponents.Where(c => c.IsSelected))
            {
                component.IsSelected = false;
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so unlike the setters it raises no property-change
        /// notifications and no CategoriesChanging event.
        /// </summary>
        protected void ClearFilter()
        {
            _categoryFilters.Clear();
            _textFilter = string.Empty;
            _typeFilter = ComponentTypesEnum.None;
            FilterCollection();
        }

        private bool CheckType(IComponentDescription component)
        {
            return _typeFilter == ComponentTypesEnum.None || _typeFilter == component.Type;
        }

        private bool CheckCategory(IComponentDescription component)
        {
            return !CategoryFilters.Any() || component.CheckTags(CategoryFilters);
        }

        /// <summary>
        /// Case-insensitive substring match on Name or Description, using invariant lowercasing. A
        /// null or empty filter matches everything, and components with empty Name and Description
        /// fail any non-empty filter.
        /// </summary>
        private bool CheckText(IComponentDescription component)
        {
            if (string.IsNullOrEmpty(TextFilter))
            {
                return true;
            }

            return (!string.IsNullOrEmpty(component.Name) &&
                    component.Name.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant())) ||
                   (!string.IsNullOrEmpty(component.Description) &&
                    component.Description.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant()));
        }

        /// <summary>
        /// When nobody subscribes, the method returns before any tags are counted.
        /// </summary>
        protected void FireCategoriesChanging()
        {
            var handler = CategoriesChanging;

            if (handler == null)
            {
                return;
            }

            List<Category> categories = new List<Category>();

            // Each distinct tag is counted over the items ManagerComponents enumerates. For
            // example, tags {A,B} and {A} produce A:2 and B:1.
            foreach (string tag in ManagerComponents.SelectMany(c => c.Tags).Distinct())
            {
                int count = ManagerComponents.Count(c => c.Tags.Contains(tag));

                categories.Add(new Category(tag, count));
            }

            handler(categories);
        }

        /// <summary>
        /// Any destination other than ToProject updates the library state. The nullable value is
        /// stored as given.
        /// </summary>
        public void SetInstalledState(IComponentDescription component, bool? installed, LoadDestination destination = LoadDestination.ToProject)
        {
            if (destination == LoadDestination.ToProject)
            {
                component.InProjectState = installed;
            }
            else
            {
                component.InLibraryState = installed;
            }
        }

        public void FireMetaDataSelectionChanged(object selectedObject, string descriptionFileName, string version)
        {
            // An object that is not an IComponentDescription becomes null, and the event is still
            // raised with it.
            var selected = selectedObject as IComponentDescription;

            MetaDataSelectedEvent?.Invoke(this, selected, descriptionFileName, version);
        }
    }
}
