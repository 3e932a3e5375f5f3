/*
 * Base view model for a component manager list that filters components by text, category tags and
 * type, and reports tag counts for the listed items. Setting TextFilter or TypeFilter clears the
 * category list in place, refilters ManagerComponents and raises CategoriesChanging with counts
 * taken from the filtered items. Setting CategoryFilters only refilters, so the offered categories
 * stay as they were. Each refilter clears the selection and updates Visible on online entities.
 * Subclasses get helpers to mark install state, find a free file name and forward metadata
 * selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MVP;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
	public abstract class ComponentManagerBasePresenter<T> : BaseViewModel where T : class, IComponentDescription
	{
		private string _textFilter;
		/// <summary>
		/// None lets every type pass CheckType. The TypeFilter setter maps a display name to this
		/// value through ComponentTypesDictionary.
		/// </summary>
		private ComponentTypesEnum _typeFilter;
		/// <summary>
		/// An empty list means no category restriction. Text and type changes clear this list
		/// instance in place, so the CategoryFilters property-change notification is not raised.
		/// </summary>
		private List<string> _categoryFilters;

		public event ComponentsCategoriesHandler CategoriesChanging;
		public event MetadataSelectedHandler MetaDataSelectedEvent;

		/// <summary>
		/// Флаг, установленный на время фильтрации элементов списка
		/// </summary>
		public bool IsFiltering { get; set; }

		/// <summary>
		/// Коллекция компонентов в менеджере
		/// </summary>
		public SourceList<T> ManagerComponents { get; set; }

		/// <summary>
		/// Фильтр по имени или описанию<br/>
		/// Если свойство не указано, фильтрация не производится
		/// </summary>
		public virtual string TextFilter
		{
			get { return _textFilter; }
			set
			{
				_textFilter = value;
				OnPropertyChanged("TextFilter");

				CategoryFilters.Clear();
				FilterCollection();

				FireCategoriesChanging();
			}
		}

		/// <summary>
		/// Фильтр по категориям
		/// </summary>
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

		/// <summary>
		/// Фильтр по типу компонента
		/// </summary>
		public virtual string TypeFilter
		{
			get
			{
				// Reverse lookup from the current type to its display name. Returns null if no
				// entry matches.
				return (from t in ComponentTypesDictionary where t.Value == _typeFilter select t.Key).FirstOrDefault();
			}
			set
			{
				// A null or unknown name throws here, before any state or notification changes.
				_typeFilter = ComponentTypesDictionary[value];
				OnPropertyChanged("TypeFilter");
				CategoryFilters.Clear();
				FilterCollection();
				FireCategoriesChanging();
			}
		}

		/// <summary>
		/// Список доступных типов компонентов, соответствующих фильтру
		/// </summary>
		public IEnumerable<string> ComponentNames
		{
			get
			{
				return ComponentTypesDictionary.Keys;
			}
		}

        private bool _isReadyToInstalling = true;
        public bool IsReadyToInstalling
        {
            get => _isReadyToInstalling;
            set
            {
                _isReadyToInstalling = value;
                OnPropertyChanged(() => IsReadyToInstalling);
            }
        }

        /// <summary>
        /// Maps resource display names to types. All maps to None, which turns type filtering off.
        /// </summary>
        protected Dictionary<string, ComponentTypesEnum> ComponentTypesDictionary = new Dictionary<string, ComponentTypesEnum>
		{
			{Resources.All, ComponentTypesEnum.None},
			{Resources.Macroes, ComponentTypesEnum.Macro},
			{Resources.NetDevices, ComponentTypesEnum.NetDevice}
		};

		protected readonly SelectionManager<T> SelectionManager;

		protected ComponentManagerBasePresenter(ISelectionHeaderView view)
		{
			IsFiltering = false;
			_categoryFilters = new List<string>();
			ManagerComponents = new SourceList<T>();
			// SelectionManager receives the same ManagerComponents instance created on the line
			// above.
			SelectionManager = new SelectionManager<T>(view, ManagerComponents);
		}

		/// <summary>
		/// Устанавливает видимость элементов списка
		/// </summary>
		private void FilterCollection()
		{
			try
			{
				// IsFiltering stays true for the whole pass. The finally block resets it even if
				// Filter or a predicate throws.
				IsFiltering = true;
				// This clears the items listed before the new filter applies, so items about to be
				// hidden do not stay selected.
				ClearSelection();
				ManagerComponents.Filter(c => CheckText(c) && CheckCategory(c) && CheckType(c));
                // All original items are hidden first, then only the items ManagerComponents
                // enumerates after Filter are shown. Only ComponentManagerOnlineEntity items carry
                // Visible.
                foreach (var entity in ManagerComponents.GetOriginalItems().OfType<ComponentManagerOnlineEntity>())
                {
					entity.Visible = false;
                }
                foreach (var entity in ManagerComponents.OfType<ComponentManagerOnlineEntity>())
                {
					entity.Visible = true;
                }
			}
			finally
			{
				IsFiltering = false;
			}
		}

		/// <summary>
		/// Снимает выделение со всех элементов
		/// </summary>
		private void ClearSelection()
		{
			foreach (var component in ManagerComponents.Where(c => c.IsSelected))
			{
				component.IsSelected = false;
			}
		}

		/// <summary>
		/// Writes the backing fields directly, so no PropertyChanged or CategoriesChanging event
		/// fires, and only one refilter runs.
		/// </summary>
		protected void ClearFilter()
		{
			_categoryFilters.Clear();
			_textFilter = String.Empty;
			_typeFilter = ComponentTypesEnum.None;

			FilterCollection();
		}

		private bool CheckType(IComponentDescription component)
		{
			return _typeFilter == ComponentTypesEnum.None || _typeFilter == component.Type;
		}

		private bool CheckCategory(IComponentDescription component)
		{
			// CheckTags receives the whole filter list and decides how the tags must match.
			return !CategoryFilters.Any() || component.CheckTags(CategoryFilters);
		}

		private bool CheckText(IComponentDescription component)
		{
			// A null or empty filter passes everything. Otherwise the match is a case-insensitive
			// substring on Name or Description. For example, "Tim" matches the name "timer_1".
			if (String.IsNullOrEmpty(TextFilter))
				return true;

			return !string.IsNullOrEmpty(component.Name) && component.Name.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant()) ||
				   !string.IsNullOrEmpty(component.Description) && component.Description.ToLowerInvariant().Contains(TextFilter.ToLowerInvariant());
		}

		protected void FireCategoriesChanging()
		{
			// Without a subscriber, no counting is done.
			var handler = CategoriesChanging;
			if (handler == null)
				return;

			var categories = new List<CategoryFilterView.Category>();
			// Each distinct tag among the listed items is counted by how many listed items carry
			// it. For example, items tagged {A,B} and {A} give A:2 and B:1.
			foreach (var tag in ManagerComponents.SelectMany(c => c.Tags).Distinct())
			{
				var count = ManagerComponents.Count(c => c.Tags.Contains(tag));
				categories.Add(new CategoryFilterView.Category(tag, count));
			}

			handler(categories);
		}

		/// <summary>
		/// A null installed value is stored as is. Any destination other than ToProject writes the
		/// library state.
		/// </summary>
		protected void SetInstalledState(IComponentDescription component, bool? installed, LoadDestination destination = LoadDestination.ToProject)
		{
			if (destination == LoadDestination.ToProject)
			{
				component.InProjectState = installed;
				return;
			}

			component.InLibraryState = installed;
		}
		
		/// <summary>
		/// Returns the input if that file does not exist. Otherwise it appends _1, _2, … until a
		/// name is free; for example, if lib.mcr and lib_1.mcr both exist, the result is lib_2.mcr.
		/// It throws InvalidOperationException when GetDirectoryName returns null, such as for a
		/// root path.
		/// </summary>
		protected string IndexFileNameIfNeeded(string sourceFileName)
		{
			var directoryName = Path.GetDirectoryName(sourceFileName) ?? throw new InvalidOperationException();
			var name = Path.GetFileNameWithoutExtension(sourceFileName);
			var extension = Path.GetExtension(sourceFileName);

			int index = 1;
			while (File.Exists(sourceFileName))
			{
				sourceFileName = Path.Combine(directoryName, $"{name}_{index}{extension}");
				index++;
			}

			return sourceFileName;
		}

		/// <summary>
		/// Запустить событие выбора метаданных для менеджера
		/// </summary>
		/// <param name="selectedObject">Выбранный объект</param>
		/// <param name="descriptionFileName">Имя файла метаданных объета</param>
		public void FireMetaDataSelectionChanged(
			object selectedObject,
			string descriptionFileName)
		{
			// An object that is not IViewableMetaData is still forwarded, with null as the
			// metadata.
			var metaData = selectedObject as IViewableMetaData;
			MetaDataSelectedEvent?.Invoke(this, metaData, descriptionFileName);
		}

		public delegate void MetadataSelectedHandler(object sender, IViewableMetaData selectedItemMetaData, string descriptionFileName);

		public delegate void ComponentsCategoriesHandler(IEnumerable<CategoryFilterView.Category> categories);
	}
}
