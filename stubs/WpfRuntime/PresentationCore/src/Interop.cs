// Stands in for WPF's presentation sources (PresentationCore: PresentationSource, HwndSource,
// HwndTarget, CompositionTarget): no WPF content is ever shown in a window without a renderer, so
// no visual and no window handle has a source, and FromVisual and FromHwnd find none.
using System.Collections.Generic;

namespace System.Windows
{
    public abstract class PresentationSource : Threading.DispatcherObject
    {
        public static PresentationSource FromVisual(Media.Visual visual)
        {
            return null;
        }
    }
}

namespace System.Windows.Media
{
    public abstract class CompositionTarget : Threading.DispatcherObject
    {
        public abstract Matrix TransformFromDevice { get; }
    }
}

namespace System.Windows.Interop
{
    public delegate IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

    public class HwndSource : PresentationSource
    {
        private readonly List<HwndSourceHook> _hooks = new List<HwndSourceHook>();

        private HwndSource()
        {
        }

        public HwndTarget CompositionTarget { get; } = new HwndTarget();

        public static HwndSource FromHwnd(IntPtr hwnd)
        {
            return null;
        }

        public void AddHook(HwndSourceHook hook)
        {
            _hooks.Add(hook);
        }
    }

    public class HwndTarget : Media.CompositionTarget
    {
        internal HwndTarget()
        {
        }

        public override Media.Matrix TransformFromDevice => Media.Matrix.Identity;
    }
}
