/*
 * Shows modal WPF editors for function-block values and centres each one over a Win32 parent
 * window. Every public ShowView checks its arguments, builds the editor window with the given view
 * model as DataContext and manual start-up placement, then hands it to ShowCenteredDialog. That
 * method makes the parent the owner and positions the dialog once its native handle exists. It
 * also subscribes to four domain events that close the dialog while it is open. Those
 * subscriptions are released as soon as ShowDialog returns.
 */
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging.ViewModels;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views.OnlineDebugging;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Point = System.Windows.Point;
using Size = System.Windows.Size;


namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal sealed class ChangeFbValueService : IChangeFbValueService
{
    #region Native methods

    /// <summary>
    /// Used to read the parent's screen rectangle in device pixels, which ShowCenteredDialog later
    /// converts to device-independent units.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool GetWindowRect(nint hWnd, out Rect lpRect);

    /// <summary>
    /// The fields must stay in Win32 RECT order (left, top, right, bottom), because the struct is
    /// filled by marshalling through the out parameter.
    /// </summary>
    private struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    #endregion

    #region Public methods

    public bool? ShowView(UintFbValueViewModel viewModel, IWin32Window parent)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
        if (parent == null) throw new ArgumentNullException(nameof(parent));

        // The negated class matches any run of characters that are not digits, and it is passed to
        // the editor as its input pattern.
        return ShowCenteredDialog(BuildNumericEditor(@"[^0-9]+", viewModel), parent);
    }

    public bool? ShowView(FloatFbValueViewModel viewModel, IWin32Window parent)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
        if (parent == null) throw new ArgumentNullException(nameof(parent));

        // Compared with the unsigned pattern, this one also leaves comma, dot, minus, plus and E
        // or e outside the matched runs, so decimal and exponent forms are covered.
        return ShowCenteredDialog(BuildNumericEditor(@"[^0-9,\.\-Ee\+]+", viewModel), parent);
    }

    public bool? ShowView(BoolFbValueViewModel viewModel, IWin32Window parent)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
        if (parent == null) throw new ArgumentNullException(nameof(parent));

        var dlg = new BooleanFbValueEditor
        {
            DataContext = viewModel,
            WindowStartupLocation = WindowStartupLocation.Manual
        };

        return ShowCenteredDialog(dlg, parent);
    }

    public bool? ShowView(BoolArrayFbValueViewModel viewModel, IWin32Window parent)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
        if (parent == null) throw new ArgumentNullException(nameof(parent));

        var dlg = new BooleanArrayFbValueEditor
        {
            DataContext = viewModel,
            WindowStartupLocation = WindowStartupLocation.Manual
        };

        return ShowCenteredDialog(dlg, parent);
    }

    public bool? ShowView(NumericArrayFbValueViewModel viewModel, Jalmenex.ProgrammableRelay.VariableType elementType, IWin32Window parent)
    {
        if (viewModel == null) throw new ArgumentNullException(nameof(viewModel));
        if (parent == null) throw new ArgumentNullException(nameof(parent));

        // Only UInt and Float element types have a pattern. Any other type throws here, before the
        // editor window is created.
        string GetPatternByElementType() => elementType switch
        {
            Jalmenex.ProgrammableRelay.VariableType.UInt => @"[^0-9]+",
            Jalmenex.ProgrammableRelay.VariableType.Float => @"[^0-9,\.\-Ee\+]+",
            _ => throw new ArgumentException(nameof(elementType))
        };

        var dlg = new NumericArrayFbValueEditor(GetPatternByElementType())
        {
            DataContext = viewModel,
            WindowStartupLocation = WindowStartupLocation.Manual
        };

        return ShowCenteredDialog(dlg, parent);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Unsigned and float scalar editors share this window type and differ only in the pattern
    /// string. That is why the view model is taken as object.
    /// </summary>
    private static NumericFbValueEditor BuildNumericEditor(string inputPattern, object viewModel)
    {
        return new NumericFbValueEditor(inputPattern)
        {
            DataContext = viewModel,
            WindowStartupLocation = WindowStartupLocation.Manual
        };
    }

    /// <summary>
    /// The owner is set and the handlers are attached before ShowDialog blocks, so placement and
    /// forced closing both happen while the dialog is modal.
    /// </summary>
    private static bool? ShowCenteredDialog(Window dlg, IWin32Window parent)
    {
        #region Local functions

        // Runs on SourceInitialized, after the dialog's HWND exists but before it is shown. At
        // that point a presentation source is available for converting units.
        void DlgOnSourceInitialized(object? _, EventArgs __)
        {
            // Forces a layout pass so that the width and height used below are known on the first
            // show.
            EnsureMeasured(dlg);

            GetWindowRect(parent.Handle, out var parentRect);
            var source = (HwndSource?)PresentationSource.FromVisual(dlg);

            if (source?.CompositionTarget == null)
            {
                return;
            }

            // GetWindowRect gives device pixels while Left and Top are in DIPs. For example, at
            // 150% scaling a parent spanning 1500 device pixels is 1000 DIPs wide.
            Matrix deviceToDips = source.CompositionTarget.TransformFromDevice;
            Point lt = deviceToDips.Transform(new Point(parentRect.Left, parentRect.Top));
            Point rb = deviceToDips.Transform(new Point(parentRect.Right, parentRect.Bottom));
            double parentWidthDips = rb.X - lt.X;
            double parentHeightDips = rb.Y - lt.Y;

            // If layout has not produced an actual size yet, the measured DesiredSize from
            // EnsureMeasured is used instead.
            double dlgWidthDips = dlg.ActualWidth > 0 ? dlg.ActualWidth : dlg.DesiredSize.Width;
            double dlgHeightDips = dlg.ActualHeight > 0 ? dlg.ActualHeight : dlg.DesiredSize.Height;

            // For example, a parent at DIPs (100,100)-(900,700) with a 300x200 dialog gives Left =
            // 100 + (800 - 300) / 2 = 350 and Top = 100 + (600 - 200) / 2 = 300.
            dlg.Left = lt.X + (parentWidthDips - dlgWidthDips) / 2;
            dlg.Top = lt.Y + (parentHeightDips - dlgHeightDips) / 2;
        }

        // Shared by all four event registrations, so the event payload is ignored.
        void ClosingEvent<T>(T _)
        {
            #region Local functions

            void FinishClose()
            {
                // A dialog the user has already closed is not closed a second time.
                if (dlg.IsVisible)
                {
                    dlg.Close();
                }
            }

            #endregion

            // Nothing is queued once the dispatcher is shutting down or has shut down, because a
            // posted close could not run.
            if (dlg.Dispatcher.HasShutdownStarted || dlg.Dispatcher.HasShutdownFinished)
            {
                return;
            }

            // BeginInvoke moves the close onto the dialog's dispatcher, whichever thread raised
            // the event. Closing the window ends the blocking ShowDialog call below.
            dlg.Dispatcher.BeginInvoke(FinishClose);
        }

        #endregion

        new WindowInteropHelper(dlg).Owner = parent.Handle;
        dlg.SourceInitialized += DlgOnSourceInitialized;

        // The combined registration is disposed when the method returns, so these handlers are
        // active only while this dialog is showing.
        using var _ = DomainEvents.RegisterHandler<DeviceWasRestartedEvent>(ClosingEvent)
            .Union(DomainEvents.RegisterHandler<DeviceDataNotReadyEvent>(ClosingEvent))
            .Union(DomainEvents.RegisterHandler<ProgramWasDisabledEvent>(ClosingEvent))
            .Union(DomainEvents.RegisterHandler<DeviceNotAnsweredEvent>(ClosingEvent));

        return dlg.ShowDialog();
    }

    /// <summary>
    /// UpdateLayout normally sets ActualWidth and ActualHeight. If either is still zero, measuring
    /// with unlimited space fills DesiredSize with the content's natural size.
    /// </summary>
    private static void EnsureMeasured(Window dlg)
    {
        dlg.UpdateLayout();
        if (dlg.ActualWidth <= 0 || dlg.ActualHeight <= 0)
        {
            dlg.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }
    }

    #endregion
}
