using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Keeps a full copy of the items in _originalList, so Filter can rebuild the visible list from
	/// it.
	/// </summary>
	public class SourceList<T> : BindingList<T>, Jalmenex.ExternalInterfaces.Interfaces.IFilterable<T>, ITypedList
	{
		internal event Action <object, T> ItemRemoving;

		#region Constructor

		internal SourceList(IEnumerable<T> collection)
			: base(new List<T>(collection))
		{
			// Takes the snapshot after base construction, so it holds the same items in the same
			// order.
			_originalList = new List<T>(this);
		}

		internal SourceList()
			: this(Enumerable.Empty<T>())
		{
		}

		#endregion

		#region Override
		/// <summary>
		/// Returns whether the list has been sorted
		/// </summary>
		protected override bool IsSortedCore
		{
			get
			{
				return _isSorted;
			}
		}

		/// <summary>
		/// true, we do support sorting 
		/// </summary>
		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns the current sorting direction
		/// </summary>
		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				return _sortDirection;
			}
		}

		/// <summary>
		/// Returns the current sorted property
		/// </summary>
		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				return _sortProperty;
			}
		}

		protected override int FindCore(PropertyDescriptor prop, object key)
		{
			// Looks up the property by name on T and compares values with object.Equals. Returns
			// the index of the first match, or -1 if there is none.
			var property = typeof(T).GetProperty(prop.Name);

			int index = 0;

			foreach (var item in Items)
			{
				if (object.Equals(key, property.GetValue(item, null)))
				{
					return index;
				}


				index++;
			}
			return -1;
		}

		/// <summary>
		/// Remove the current sort
		/// </summary>
		protected override void RemoveSortCore()
		{
			_sortDirection = ListSortDirection.Ascending;
			_sortProperty = null;
			_isSorted = false;
		}

	

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// Let's set the sort before the events we trigger
			_sortProperty = prop;
			_sortDirection = direction;

			// If the property passed in is invalid, bail out now
			if (_sortProperty == null)
				return;

			// The underlying storage must be a List<T> to be sorted
			var list = Items as List<T>;
			if (list == null)
				return;

			// Compare reads _sortProperty and _sortDirection, so both must be set before this
			// call.
			list.Sort(Compare);

			_isSorted = true;

			// We are ok so fire the ListChanged Event (Neccessary for this to work with Datagridview Or iBindingList users)			
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}


		protected override void RemoveItem(int index)
		{
			// Raised before removal, so handlers can still read the item at this index.
			if(ItemRemoving!=null)
			ItemRemoving(this, Items[index]);
			_removedItem = Items[index];
			base.RemoveItem(index);
		}

	
		private int Compare(T x, T y)
		{
			// A default item or a null value sorts before any non-null value. Two values that are
			// not IComparable compare as equal.
			object xValue = object.Equals(x, default(T)) ? null : _sortProperty.GetValue(x);
			object yValue = object.Equals(y, default(T)) ? null : _sortProperty.GetValue(y);

			int returnValue = 0;

			// Determine sort order
			if (yValue == null && xValue == null)
			{
				returnValue = 0;
			}
			else if (xValue == null)
			{
				returnValue = -1;
			}
			else
			{
				if (yValue == null)
				{
					returnValue = 1;
				}
				else
				{
					// If values implement IComparable
					var comparer = xValue as IComparable;
					if (comparer != null)
					{
						returnValue = comparer.CompareTo(yValue);
					}
				}
			}

			// Determine sort direction
			if (_sortDirection == ListSortDirection.Descending)
			{
				// Descending order only negates the result. For example, -1 becomes 1.
				returnValue = -returnValue;
			}

			return returnValue;
		}

		#endregion Override

		#region Public
		public void Filter(System.Func<T, bool> filter)
		{
			// Suppresses events while rebuilding, so bound grids see a single Reset at the end.
			// Adding through Items does not raise ItemAdded, so _originalList is left unchanged
			// here.
			RaiseListChangedEvents = false;

			if (filter == null)
			{
				ResetList();
			}
			else
			{
				this.ClearItems();
				foreach (var item in _originalList.Where(filter))
				{
					this.Items.Add(item);
				}
				if (_isSorted)
					ApplySortCore(_sortProperty, _sortDirection);
			}
			RaiseListChangedEvents = true;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Adds the items to the list and to the original copy. Listeners are told once, with a
		/// Reset, or not at all when doSignalListChanged is false.
		/// </summary>
		public void AddRange(IEnumerable<T> items, bool doSignalListChanged)
		{
			bool raiseListChangedEvents = RaiseListChangedEvents;
			RaiseListChangedEvents = false;
			foreach (var item in items)
			{
				// With the events off OnListChanged is not called, so the copy is kept here.
				Add(item);
				_originalList.Add(item);
			}
			RaiseListChangedEvents = raiseListChangedEvents;

			if (doSignalListChanged)
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// All the items, also those that the filter hides, in the order they were added.
		/// </summary>
		public IReadOnlyList<T> GetOriginalItems()
		{
			return new List<T>(_originalList);
		}

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// Items added through the list are also appended to the original copy, so a
					// later reset of the filter keeps them.
					_originalList.Add(this[e.NewIndex]);
					break;
				case ListChangedType.ItemDeleted :
					_originalList.Remove(_removedItem);
					break;
			}
			base.OnListChanged(e);
		}

		private void ResetList()
		{
			this.ClearItems();
			foreach (var item in _originalList)
			{
				this.Items.Add(item);
			}
			// Reapplies the active sort, because the rebuilt list is in original order.
			if (_isSorted)
				ApplySortCore(_sortProperty, SortDirectionCore);

			
			
		}
		#endregion

		#region Internal
		internal T GetFromOriginalList(int index)
		{
			return _originalList[index];

		}

		/// <summary>
		/// The columns of a bound grid are the properties of T, whatever the class of the first item.
		/// </summary>
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return TypeDescriptor.GetProperties(typeof(T), new Attribute[] { BrowsableAttribute.Yes });
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return typeof(T).Name;
		}
		#endregion

		#region Fields

		private bool _isSorted;
		private ListSortDirection _sortDirection;
		private PropertyDescriptor _sortProperty;
		private readonly List<T> _originalList;
		private T _removedItem;
		#endregion
	}
}
