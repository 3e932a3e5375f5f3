using Jalmenex.ExternalInterfaces;
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    using ProgramRelayFBD.ApplicationLayer.Settings;
    using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.Presenters;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;
    using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using IWin32Window = System.Windows.Forms.IWin32Window;

    /// <summary>
    /// Определяет <see cref="IShowApplicationSettingsWindowService"/>.
    /// </summary>
    internal sealed class ShowApplicationSettingsWindowService : IShowApplicationSettingsWindowService
    {
        private readonly IApplicationSettingsService _settingsService;
        private readonly IAutosaveSettingsChangesApplyService _autosaveSettingsChangesApplyService;
        private readonly IApplicationSettingsSectionFactory[] _sectionFactories;

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="ShowApplicationSettingsWindowService"/>.
        /// </summary>
        /// <param name="settingsService">Сервис, предоставляющий доступ к настройкам приложения.</param>
        /// <param name="autosaveSettingsChangesApplyService">Сервис, переподключающий автосохранение, если его настройки были изменены.</param>
        /// <param name="sectionFactories">Фабрики отображаемых в диалоге разделов.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="settingsService"/> равен <see langword="null"/>.
        /// </para>
        /// <para>- или -</para>
        /// <para>
        /// <paramref name="autosaveSettingsChangesApplyService"/> равен <see langword="null"/>.
        /// </para>
        /// <para>- или -</para>
        /// <para>
        /// <paramref name="sectionFactories"/> равен <see langword="null"/>.
        /// </para>
        /// </exception>
        public ShowApplicationSettingsWindowService(
            IApplicationSettingsService settingsService,
            IAutosaveSettingsChangesApplyService autosaveSettingsChangesApplyService,
            IEnumerable<IApplicationSettingsSectionFactory> sectionFactories)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _autosaveSettingsChangesApplyService = autosaveSettingsChangesApplyService ?? throw new ArgumentNullException(nameof(autosaveSettingsChangesApplyService));

            if (sectionFactories is null)
            {
                throw new ArgumentNullException(nameof(sectionFactories));
            }

            // The factories are copied into an array once, so a lazily evaluated sequence is never
            // re-enumerated on each dialog.
            _sectionFactories = sectionFactories.ToArray();
        }

        /// <summary>
        /// Показывает окно с настройками приложения.
        /// </summary>
        /// <param name="owner">Родительское окно.</param>
        /// <param name="projectContext">Контекст проекта, в котором проходит редактирование схемы.</param>
        /// <param name="showingMessage">Показыватель сообщений.</param>
        /// <returns>
        /// <para>
        /// <see langword="true"/>, если были применены изменения;
        /// </para>
        /// <para>
        /// <see langword="false"/>, если изменения были отменены;
        /// </para>
        /// <para>
        /// <see langword="null"/>, если нажатие на кнопку "ОК" не привело к закрытию окна.
        /// </para>
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="owner"/> равен <see langword="null"/>.
        /// </para>
        /// <para>- или -</para>
        /// <para>
        /// <paramref name="projectContext"/> равен <see langword="null"/>.
        /// </para>
        /// <para>- или -</para>
        /// <para>
        /// <paramref name="showingMessage"/> равен <see langword="null"/>.
        /// </para>
        /// </exception>
        public bool? ShowDialog(IWin32Window owner, IProjectContext projectContext, Jalmenex.ExternalInterfaces.IShowingMessage showingMessage)
        {
            if (owner is null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            if (projectContext is null)
            {
                throw new ArgumentNullException(nameof(projectContext));
            }

            if (showingMessage is null)
            {
                throw new ArgumentNullException(nameof(showingMessage));
            }

            // Settings are loaded before the dialog opens so the autosave part can be compared
            // with what the dialog saved.
            ApplicationSettings initialSettings = _settingsService.Load();
            List<IApplicationSettingsSection> sections = _sectionFactories
                .Select(factory => factory.Create(projectContext, owner))
                .ToList();

            // The same section list is given to the view model and to the presenter, so both work
            // on the same section instances.
            ApplicationSettingsPresenter presenter = new(
                new ApplicationSettingsViewModel(
                    string.Format(Properties.Resources.ApplicationSettings, Brand.Current.AppTitle),
                    sections),
                sections,
                _settingsService);
            // Manual startup location is needed because the position is computed in
            // SourceInitialized; any other value would let WPF override it.
            ApplicationSettingsWindow window = new()
            {
                DataContext = presenter,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            ShowCenteredToOwner(window, owner);
            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                // Settings are reloaded from the service rather than read from the presenter, so
                // only what was actually saved is compared with the initial autosave settings.
                ApplicationSettings updatedSettings = _settingsService.Load();
                _autosaveSettingsChangesApplyService.ApplyChangedSettings(
                    initialSettings.AutosaveSettings,
                    updatedSettings.AutosaveSettings,
                    projectContext,
                    showingMessage);
            }

            return dialogResult;
        }

        /// <summary>
        /// Centers a WPF window over a Windows Forms owner. The owner rectangle comes in physical
        /// pixels and is converted to WPF device-independent units.
        /// </summary>
        private static void ShowCenteredToOwner(Window window, IWin32Window owner)
        {
            WindowInteropHelper windowInteropHelper = new(window);
            // Setting the native owner keeps the WPF dialog above the Windows Forms window and
            // modal to it.
            windowInteropHelper.Owner = owner.Handle;

            // The handle and composition target exist only from SourceInitialized on, so
            // positioning cannot happen earlier.
            window.SourceInitialized += (_, _) =>
            {
                EnsureMeasured(window);

                // If the owner rectangle cannot be read, the window keeps its default position.
                if (!GetWindowRect(owner.Handle, out Rect physicalRect))
                {
                    return;
                }

                var source = (HwndSource?)PresentationSource.FromVisual(window);
                if (source?.CompositionTarget is null)
                {
                    return;
                }

                // Example: at 150% scaling an owner 1500 physical pixels wide becomes 1000 units
                // wide.
                System.Windows.Media.Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
                Point topLeft = fromDevice.Transform(new Point(physicalRect.Left, physicalRect.Top));
                Point bottomRight = fromDevice.Transform(new Point(physicalRect.Right, physicalRect.Bottom));

                double ownerWidth = bottomRight.X - topLeft.X;
                double ownerHeight = bottomRight.Y - topLeft.Y;

                // Before the first layout pass ActualWidth can still be 0, so the measured desired
                // size is used instead.
                double windowWidth = window.ActualWidth > 0 ? window.ActualWidth : window.DesiredSize.Width;
                double windowHeight = window.ActualHeight > 0 ? window.ActualHeight : window.DesiredSize.Height;

                // Example: owner left 100, width 1000, window width 400 gives Left = 100 + 300 =
                // 400.
                window.Left = topLeft.X + ((ownerWidth - windowWidth) / 2);
                window.Top = topLeft.Y + ((ownerHeight - windowHeight) / 2);
            };
        }

        /// <summary>
        /// Runs layout so the window has a size before it is centered. It measures with unbounded
        /// space only if layout left it at zero size.
        /// </summary>
        private static void EnsureMeasured(Window window)
        {
            window.UpdateLayout();

            if (window.ActualWidth > 0 && window.ActualHeight > 0)
            {
                return;
            }

            window.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out Rect lpRect);

        /// <summary>
        /// Layout matches the Win32 RECT structure expected by GetWindowRect: four 32-bit ints in
        /// this order.
        /// </summary>
        private struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
