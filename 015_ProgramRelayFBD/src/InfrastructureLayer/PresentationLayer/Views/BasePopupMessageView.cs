/*
 * Popup message window that never takes focus. Once the native handle exists, it adds the
 * no-activate extended style and hooks the window procedure so that mouse clicks do not activate
 * the window either. The constructor relays the WPF MouseEnter, MouseLeave and Closed events into
 * parameterless Action events that hide them. It also copies the executing assembly's associated
 * icon into the AppIcon bitmap. Close is queued on the dispatcher rather than run at once, and
 * MoveTo slides the window vertically with a short animation.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using DrawingIcon = System.Drawing.Icon;
using WinWindow = System.Windows.Window;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public class BasePopupMessageView : WinWindow, IPopupMessageView
    {
        /// <summary>
        /// Seconds MoveTo takes to slide the window from its current Top to the requested one.
        /// </summary>
        private const double CascadeDownAnimationTime = 0.3;

        /// <summary>
        /// These shadow the inherited routed events with parameterless Actions; the constructor
        /// subscribes to the base events and raises these, so listeners never see WPF event args.
        /// </summary>
        public new event Action MouseEnter;
        public new event Action MouseLeave;
        public new event Action Closed;

        /// <summary>
        /// Dependency property behind AppIcon, so the bitmap can be bound like any other WPF
        /// property.
        /// </summary>
        public static readonly DependencyProperty AppIconProperty =
                DependencyProperty.Register(nameof(AppIcon), typeof(Bitmap), typeof(InformationMessageWindow));

        public Bitmap AppIcon
        {
            get => (Bitmap)GetValue(AppIconProperty);
            set => SetValue(AppIconProperty, value);
        }

        public BasePopupMessageView()
        {
            // A null associated icon throws InvalidOperationException and construction fails; the
            // using disposes the Icon at the end of the constructor, after ToBitmap has made a
            // separate bitmap from it.
            using var icon = (DrawingIcon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException());

            AppIcon = icon.ToBitmap();

            base.MouseEnter += (_, _) => MouseEnter?.Invoke();
            base.MouseLeave += (_, _) => MouseLeave?.Invoke();
            base.Closed += (_, _) => Closed?.Invoke();
        }

        public new void Close()
        {
            // Close is queued at Normal priority on the window's dispatcher, so it may be called
            // from a thread other than the window's; it returns before the window has closed, and
            // Closed is raised later.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => base.Close()));
        }

        public void MoveTo(double top)
        {
            // Animates Top from its present value to the target over 0.3 s; for example, Top 100
            // with top 220 slides the window 120 units down.
            DoubleAnimation animation = new(Top, top, TimeSpan.FromSeconds(CascadeDownAnimationTime));

            // On completion the animation is detached (null clears it) and Top is set directly;
            // otherwise the finished animation would keep holding its end value and later
            // assignments to Top would not show.
            animation.Completed += (_, _) => { BeginAnimation(TopProperty, null); Top = top; };

            BeginAnimation(TopProperty, animation);
        }

        /// <summary>
        /// Explicit implementation so the interface's Show reaches the window's own Show.
        /// </summary>
        void IPopupMessageView.Show()
        {
            base.Show();
        }

        /// <summary>
        /// Win32 values: the index of the extended style, the no-activate style bit, the
        /// mouse-activation message and the reply that refuses activation.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        /// <summary>
        /// The handle exists only from this point on. The style is read and ORed so that the other
        /// extended bits stay as they were, and the hook is added afterwards.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var windowHandle = new WindowInteropHelper(this).Handle;
            int extendedStyle = GetWindowLong(windowHandle, GWL_EXSTYLE) | WS_EX_NOACTIVATE;
            SetWindowLong(windowHandle, GWL_EXSTYLE, extendedStyle);
            HwndSource.FromHwnd(windowHandle)?.AddHook(WndProc);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        /// <summary>
        /// Only WM_MOUSEACTIVATE is answered, with MA_NOACTIVATE, so clicking the popup leaves the
        /// current window active; any other message returns zero with handled left false, so WPF
        /// processes it normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE)
            {
                handled = true;
                return new IntPtr(MA_NOACTIVATE);
            }

            return IntPtr.Zero;
        }
    }
}
