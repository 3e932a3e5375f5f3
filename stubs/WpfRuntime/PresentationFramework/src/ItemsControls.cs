// Stands in for WPF's item controls (PresentationFramework: ItemsControl, ItemCollection,
// CollectionView, Selector, ListView, GridView, DataGrid and their columns and event arguments):
// a control shows the items of its source and keeps its selection, columns and handlers. Without a
// renderer no item container is generated, so ItemContainerGenerator finds none.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace System.Windows.Data
{
    public class CollectionView : Threading.DispatcherObject
    {
        public CollectionView(IEnumerable collection)
        {
            SourceCollection = collection ?? throw new ArgumentNullException(nameof(collection));
        }

        public IEnumerable SourceCollection { get; internal set; }

        public virtual int Count => SourceCollection.Cast<object>().Count();
    }
}

namespace System.Windows.Controls
{
    public class ItemsControl : Control
    {
        private IEnumerable _itemsSource;

        public ItemCollection Items { get; } = new ItemCollection();

        public ItemContainerGenerator ItemContainerGenerator { get; } = new ItemContainerGenerator();

        public string DisplayMemberPath { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            // WPF throws when Items already holds items added directly; this stub has no such
            // check.
            set
            {
                _itemsSource = value;
                Items.SourceCollection = value ?? new ArrayList();
            }
        }
    }

    public sealed class ItemCollection : CollectionView
    {
        internal ItemCollection()
            : base(new ArrayList())
        {
        }

        public object this[int index] => SourceCollection.Cast<object>().ElementAt(index);
    }

    public sealed class ItemContainerGenerator
    {
        internal ItemContainerGenerator()
        {
        }

        public DependencyObject ContainerFromIndex(int index)
        {
            return null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return null;
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The added items and the event id are dropped in this stub, and there is no AddedItems
        /// property as in WPF.
        /// </summary>
        public SelectionChangedEventArgs(RoutedEvent id, IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
        }

        public IList RemovedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListView : Selector
    {
        public ViewBase View { get; set; }
    }

    public abstract class ViewBase : DependencyObject
    {
    }

    public class GridView : ViewBase
    {
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
    }

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
    }

    public class GridViewColumn : DependencyObject
    {
        public double ActualWidth { get; }
    }

    public enum GridViewColumnHeaderRole
    {
        Normal = 0,
        Floating = 1,
        Padding = 2
    }

    public class GridViewColumnHeader : ButtonBase
    {
        /// <summary>
        /// Always Normal here; WPF also gives Floating and Padding headers.
        /// </summary>
        public GridViewColumnHeaderRole Role { get; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }

    public class DataGrid : Selector
    {
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        public void ScrollIntoView(object item)
        {
        }
    }

    public abstract class DataGridColumn : DependencyObject
    {
        public object Header { get; set; }

        public string SortMemberPath { get; set; }

        public ListSortDirection? SortDirection { get; set; }
    }

    public abstract class DataGridBoundColumn : DataGridColumn
    {
        public virtual BindingBase Binding { get; set; }
    }

    public class DataGridTextColumn : DataGridBoundColumn
    {
    }

    public class DataGridRow : Control
    {
    }

    public class DataGridColumnEventArgs : EventArgs
    {
        public DataGridColumnEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        public DataGridColumn Column { get; }
    }

    public class DataGridSortingEventArgs : DataGridColumnEventArgs
    {
        public DataGridSortingEventArgs(DataGridColumn column)
            : base(column)
        {
        }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Setting this raises no SelectionChanged in this stub, as WPF does for a new selection.
        /// </summary>
        public object SelectedItem { get; set; }
    }
}
