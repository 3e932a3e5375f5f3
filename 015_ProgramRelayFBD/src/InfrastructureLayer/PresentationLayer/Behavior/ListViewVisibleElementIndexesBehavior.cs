/*
 * Writes into the list's DataContext the index values of the items whose containers lie fully
 * inside the ListView's height. After Loaded, it finds the ScrollViewer and the vertical scroll
 * bar parts in the templates and subscribes to them. It recomputes on load, when a thumb drag
 * ends, when the left button is released over a line or page button, and after each mouse wheel
 * turn. Each update reads the property named by ItemIndexPropertyName from every fully visible
 * item by reflection. It then assigns the resulting uint array to the view model property named by
 * TargetPropertyName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Behavior;

/// <summary>
/// Обновляет свойство модели списком индексов полностью видимых элементов ListView.
/// </summary>
public sealed class ListViewVisibleElementIndexesBehavior : Behavior<ListView>
{
    public static readonly DependencyProperty TargetPropertyNameProperty =
        DependencyProperty.Register(nameof(TargetPropertyName), typeof(string),
            typeof(ListViewVisibleElementIndexesBehavior), new PropertyMetadata("VisibleElementIndexes"));

    public static readonly DependencyProperty ItemIndexPropertyNameProperty =
        DependencyProperty.Register(nameof(ItemIndexPropertyName), typeof(string),
            typeof(ListViewVisibleElementIndexesBehavior), new PropertyMetadata("ElementIndex"));

    /// <summary>
    /// Example with the default 0.5 and a list 300 units high: an item whose bottom is at 300.4
    /// counts as fully visible, and one whose bottom is at 300.6 does not; the top edge may reach
    /// up to -0.5.
    /// </summary>
    public static readonly DependencyProperty EpsilonProperty =
        DependencyProperty.Register(nameof(Epsilon), typeof(double),
            typeof(ListViewVisibleElementIndexesBehavior), new PropertyMetadata(0.5));

    /// <summary>
    /// Имя свойства модели, в которое сохраняются индексы элементов, имеющие полную видимость в области
    /// прокрутки списка.
    /// </summary>
    public string TargetPropertyName
    {
        get => (string)GetValue(TargetPropertyNameProperty);
        set => SetValue(TargetPropertyNameProperty, value);
    }

    /// <summary>
    /// Имя свойства, которое является индексированным значением элемента списка.
    /// </summary>
    public string ItemIndexPropertyName
    {
        get => (string)GetValue(ItemIndexPropertyNameProperty);
        set => SetValue(ItemIndexPropertyNameProperty, value);
    }

    /// <summary>
    /// Допустимая погрешность при проверке границ элементов списка относительно видимой области ListView.
    /// </summary>
    public double Epsilon
    {
        get => (double)GetValue(EpsilonProperty);
        set => SetValue(EpsilonProperty, value);
    }

    /// <summary>
    /// These are filled by AttachHandlers and cleared by DetachHandlers, so they always hold the
    /// parts whose handlers are currently subscribed.
    /// </summary>
    private ScrollViewer? _scrollViewer;
    private ScrollBar? _verticalScrollBar;
    private Track? _verticalTrack;
    private Thumb? _verticalThumb;
    private RepeatButton? _lineUpButton;
    private RepeatButton? _lineDownButton;
    private RepeatButton? _pageUpButton;
    private RepeatButton? _pageDownButton;

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnListViewLoaded;
    }

    protected override void OnDetaching()
    {
        // Called before base.OnDetaching so that AssociatedObject is still available for
        // unsubscribing.
        DetachHandlers();
        AssociatedObject.Loaded -= OnListViewLoaded;
        base.OnDetaching();
    }

    private void OnListViewLoaded(object sender, RoutedEventArgs e)
    {
        // Чтобы гарантировать, что визуальное дерево применено.
        AssociatedObject.Dispatcher.BeginInvoke(AttachHandlers, System.Windows.Threading.DispatcherPriority.Loaded);
    }

    private void AttachHandlers()
    {
        // Clears any earlier subscriptions first, so a repeated Loaded event does not subscribe
        // the handlers twice.
        DetachHandlers();

        // Чтобы гарантировать, что визуальное дерево применено.
        AssociatedObject.UpdateLayout();

        // Визуальное дерево ListView.
        _scrollViewer = FindVisualChild<ScrollViewer>(AssociatedObject);
        // Without a ScrollViewer nothing is subscribed, not even the wheel handler, and no initial
        // update is made.
        if (_scrollViewer is null)
        {
            return;
        }

        // Визуальное дерево ScrollViewer.
        _scrollViewer.ApplyTemplate();

        // Looks for the template part name first, then falls back to the first vertical ScrollBar
        // found in the visual tree.
        _verticalScrollBar = _scrollViewer.Template.FindName("PART_VerticalScrollBar", _scrollViewer) as ScrollBar
                             ?? FindVisualChild<ScrollBar>(_scrollViewer, sb => sb.Orientation == Orientation.Vertical);

        // Визуальное дерево ScrollBar.
        if (_verticalScrollBar is not null)
        {
            _verticalScrollBar.ApplyTemplate();
            _verticalTrack = _verticalScrollBar.Template.FindName("PART_Track", _verticalScrollBar) as Track;
            // Uses the track's thumb when the track part exists; otherwise it takes the first
            // Thumb anywhere under the scroll bar.
            _verticalThumb = _verticalTrack?.Thumb ?? FindVisualChild<Thumb>(_verticalScrollBar);

            if (_verticalThumb is not null)
            {
                _verticalThumb.DragCompleted += OnThumbDragCompleted;
            }

            _lineUpButton = _verticalScrollBar.Template.FindName("PART_LineUpButton", _verticalScrollBar)
                as RepeatButton;
            _lineDownButton = _verticalScrollBar.Template.FindName("PART_LineDownButton", _verticalScrollBar)
                as RepeatButton;
            // The track's decrease and increase buttons are the page-up and page-down areas.
            _pageUpButton = _verticalTrack?.DecreaseRepeatButton;
            _pageDownButton = _verticalTrack?.IncreaseRepeatButton;

            AttachMouseUp(_lineUpButton);
            AttachMouseUp(_lineDownButton);
            AttachMouseUp(_pageUpButton);
            AttachMouseUp(_pageDownButton);
        }

        AssociatedObject.PreviewMouseWheel += OnPreviewMouseWheel;
        // Gives the view model its first set of indexes right after load, before any scrolling.
        UpdateVisibleIndexes();
    }

    private void DetachHandlers()
    {
        if (AssociatedObject is not null)
        {
            AssociatedObject.PreviewMouseWheel -= OnPreviewMouseWheel;
        }

        if (_verticalThumb is not null)
        {
            _verticalThumb.DragCompleted -= OnThumbDragCompleted;
        }

        DetachMouseUp(_lineUpButton);
        DetachMouseUp(_lineDownButton);
        DetachMouseUp(_pageUpButton);
        DetachMouseUp(_pageDownButton);

        _scrollViewer = null;
        _verticalScrollBar = null;
        _verticalTrack = null;
        _verticalThumb = null;
        _lineUpButton = null;
        _lineDownButton = null;
        _pageUpButton = null;
        _pageDownButton = null;
    }

    private void AttachMouseUp(UIElement? element)
    {
        // Passing true lets the handler run even when the event has already been marked handled
        // along its route.
        element?.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(OnScrollFinishedByMouseUp),
            true);
    }

    private void DetachMouseUp(UIElement? element)
    {
        // A new delegate still removes the earlier one, because delegates compare equal when they
        // have the same target and method.
        element?.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(OnScrollFinishedByMouseUp));
    }

    private void OnScrollFinishedByMouseUp(object sender, MouseButtonEventArgs e)
    {
        UpdateVisibleIndexes();
    }

    private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
    {
        UpdateVisibleIndexes();
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Чтобы ScrollViewer сначала обработал событие колёсика мыши, а потом обновилось свойство модели.
        AssociatedObject.Dispatcher.BeginInvoke(UpdateVisibleIndexes, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void UpdateVisibleIndexes()
    {
        // Brings container positions up to date before their bounds are measured.
        AssociatedObject.UpdateLayout();

        // Items whose index cannot be read are dropped, so the array can be shorter than the
        // number of visible rows.
        var indexes = GetFullyVisibleItems(AssociatedObject, Epsilon).Select(TryGetItemIndex).Where(v => v.HasValue)
            .Select(v => (uint)v!.Value).ToArray();

        var viewModel = AssociatedObject.DataContext;

        // With no DataContext, the computed indexes are discarded.
        if (viewModel is null)
        {
            return;
        }

        // Non-public properties are found as well as public ones.
        var targetProperty = viewModel.GetType().GetProperty(TargetPropertyName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        if (targetProperty is null || !targetProperty.CanWrite)
        {
            return;
        }

        // The property type must accept a uint array, for example uint[], IEnumerable<uint> or
        // object. A property of another type, such as List<uint>, is left unchanged without any
        // error.
        if (targetProperty.PropertyType.IsAssignableFrom(typeof(uint[])))
        {
            targetProperty.SetValue(viewModel, indexes);
        }
    }

    private int? TryGetItemIndex(object item)
    {
        var itemProperty = item.GetType().GetProperty(ItemIndexPropertyName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        if (itemProperty is null)
        {
            return null;
        }

        // Only int, uint, long and short values are accepted and narrowed to int; any other type
        // leaves the item out.
        switch (itemProperty.GetValue(item))
        {
            case int intValue:             return intValue;
            case uint uintValue:           return (int)uintValue;
            case long longValue:           return (int)longValue;
            case short shortValue:         return shortValue;
            default:                       return null;
        }
    }

    private static List<object> GetFullyVisibleItems(ListView listView, double eps)
    {
        var result = new List<object>();

        if (listView.Items.Count == 0)
        {
            return result;
        }

        // Bounds are measured against the whole ListView, from its top edge down to ActualHeight.
        var viewHeight = listView.ActualHeight;

        for (var i = 0; i < listView.Items.Count; i++)
        {
            var item = listView.Items[i];

            if (item is null)
            {
                continue;
            }

            // Items without a generated container, such as rows virtualized away, are skipped and
            // never count as visible.
            if (listView.ItemContainerGenerator.ContainerFromIndex(i) is not FrameworkElement itemContainer)
            {
                continue;
            }

            // Maps the container's own rectangle into ListView coordinates, so Top and Bottom are
            // offsets from the list's top edge.
            var bounds = itemContainer.TransformToAncestor(listView).TransformBounds(
                new Rect(0.0, 0.0, itemContainer.ActualWidth, itemContainer.ActualHeight));

            if (bounds.Top >= 0.0 - eps && bounds.Bottom <= viewHeight + eps)
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// Searches depth first and returns the first match, so a match deep inside an earlier child
    /// wins over a later sibling. A T rejected by the predicate still has its own subtree searched.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject parent, Func<T, bool>? predicate = null)
        where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T typed)
            {
                if (predicate is null || predicate(typed))
                {
                    return typed;
                }
            }

            var result = FindVisualChild(child, predicate);
            if (result is not null)
            {
                return result;
            }
        }

        return null;
    }
}
