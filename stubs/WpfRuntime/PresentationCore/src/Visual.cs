// Stands in for WPF's Visual, VisualTreeHelper and GeneralTransform (PresentationCore): the visual
// tree holds only the children that elements are given (a panel's children), and with no layout
// every element sits where its ancestor does, so the transform between them changes nothing.
namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
        /// <summary>
        /// As in WPF, the element's thread has a dispatcher (Mono's DispatcherObject finds only one
        /// that exists); nothing runs its queue here.
        /// </summary>
        protected Visual()
        {
            _ = Threading.Dispatcher.CurrentDispatcher;
        }

        protected virtual int VisualChildrenCount => 0;

        protected virtual Visual GetVisualChild(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        internal int ChildrenCount => VisualChildrenCount;

        internal Visual ChildAt(int index)
        {
            return GetVisualChild(index);
        }

        public GeneralTransform TransformToAncestor(Visual ancestor)
        {
            if (ancestor == null)
            {
                throw new ArgumentNullException(nameof(ancestor));
            }

            return new IdentityTransform();
        }

        private sealed class IdentityTransform : GeneralTransform
        {
            public override Rect TransformBounds(Rect rect)
            {
                return rect;
            }

            protected override Freezable CreateInstanceCore()
            {
                return new IdentityTransform();
            }
        }
    }

    public abstract class GeneralTransform : Animation.Animatable
    {
        public abstract Rect TransformBounds(Rect rect);
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return ((Visual)reference).ChildrenCount;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((Visual)reference).ChildAt(childIndex);
        }
    }
}
