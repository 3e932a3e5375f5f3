// Stands in for WPF's animation types and FreezableCollection (PresentationCore) on Mono's own
// Freezable. No clock runs without a renderer: UIElement.BeginAnimation gives the property the
// animation's final value at once and raises Completed.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Windows
{
    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        /// <summary>
        /// A default Duration gives a zero TimeSpan here, while WPF's default Duration is
        /// Automatic, whose TimeSpan getter throws InvalidOperationException.
        /// </summary>
        public TimeSpan TimeSpan { get; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public class FreezableCollection<T> : Media.Animation.Animatable, IList<T>, INotifyCollectionChanged
        where T : DependencyObject
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();

        public FreezableCollection()
        {
        }

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add => _items.CollectionChanged += value;
            remove => _items.CollectionChanged -= value;
        }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public void Add(T value) => _items.Add(value);

        public void Insert(int index, T value) => _items.Insert(index, value);

        public bool Remove(T value) => _items.Remove(value);

        public void RemoveAt(int index) => _items.RemoveAt(index);

        public void Clear() => _items.Clear();

        public bool Contains(T value) => _items.Contains(value);

        public int IndexOf(T value) => _items.IndexOf(value);

        public void CopyTo(T[] array, int index) => _items.CopyTo(array, index);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        protected override Freezable CreateInstanceCore()
        {
            return new FreezableCollection<T>();
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Animatable : Freezable
    {
        protected Animatable()
        {
        }
    }

    public abstract class Timeline : Animatable
    {
        public event EventHandler Completed;

        public Duration Duration { get; set; }

        internal void OnCompleted()
        {
            // The timeline itself is the sender here, and the event is raised at once from
            // BeginAnimation; in WPF the sender is the clock that ran the timeline.
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public abstract class AnimationTimeline : Timeline
    {
        internal virtual object GetFinalValue(object baseValue)
        {
            return baseValue;
        }
    }

    public class DoubleAnimation : AnimationTimeline
    {
        public DoubleAnimation()
        {
        }

        public DoubleAnimation(double fromValue, double toValue, Duration duration)
        {
            From = fromValue;
            To = toValue;
            Duration = duration;
        }

        public double? From { get; set; }

        public double? To { get; set; }

        internal override object GetFinalValue(object baseValue)
        {
            // Only To sets the end value, and From is ignored; with no To the property keeps its
            // base value.
            return To ?? baseValue;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new DoubleAnimation();
        }
    }
}
