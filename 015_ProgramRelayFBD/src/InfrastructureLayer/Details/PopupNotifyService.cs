/*
 * Shows popup message windows stacked upward from the bottom-right corner of the main form's
 * client area, converting the form's screen pixels to WPF units by dividing by the DPI scale. Each
 * popup is owned by the form's window, placed once it has rendered and kept in _activeMessages.
 * Closing one removes it, and the remaining popups are restacked from the form's bottom edge.
 * Moving or resizing the form re-anchors every open popup. System messages are remembered while
 * open so the "once" methods can skip a duplicate. Information messages come from a queue that a
 * later call can replace.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using FormsScreen = System.Windows.Forms.Screen;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class PopupNotifyService : IPopupNotifyService
{
    /// <summary>
    /// Auto-hide delay in seconds for system messages and update messages.
    /// </summary>
    private const int DefaultMessageTime = 5;
    /// <summary>
    /// WPF units are 1/96 inch, so a 96 DPI screen gives a scale of 1.0 and a 144 DPI screen gives
    /// 1.5.
    /// </summary>
    private const double DefaultDpi = 96;

    private readonly System.Windows.Forms.Form _mainForm;
    private readonly ObservableCollection<Window> _activeMessages;
    /// <summary>
    /// Current information-message queue; null until ShowInformationMessages is first called.
    /// </summary>
    private List<InformationMessageItem>? _informationMessages;
    private readonly List<MessageItem> _systemMessageItems;
    private readonly IRunUpdateService _runUpdateService;
    private readonly IWriteToFileService _writeToFileService;
    private readonly IStartProcessService _startProcessService;
    /// <summary>
    /// Bottom edge, in WPF units, for the next popup; it moves up as each popup is placed. For
    /// example, a form bottom of 1080 px at scale 1.5 gives 720; a 100-high popup then sits at Top
    /// 620, and the next popup's bottom is 620.
    /// </summary>
    private double _bottomCoordinate;
    private double _rightCoordinate;

    public PopupNotifyService(System.Windows.Forms.Form mainForm,
            IWriteToFileService writeToFileService,
            IRunUpdateService runUpdateService,
            IStartProcessService startProcessService)
    {
        _mainForm = mainForm;
        double scale = GetScale(mainForm);
        // Captured by the CollectionChanged handler below, which reassigns it.
        Rectangle mainFormBounds = mainForm.RectangleToScreen(mainForm.ClientRectangle);

        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
        _runUpdateService = runUpdateService ?? throw new ArgumentNullException(nameof(runUpdateService));
        _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));

        _activeMessages = new ObservableCollection<Window>();
        _systemMessageItems = [];
        _bottomCoordinate = mainFormBounds.Bottom / scale;
        _rightCoordinate = mainFormBounds.Right / scale;

        // Only removals restack the popups here; added popups are placed by
        // DetermineMessageStartupLocation.
        _activeMessages.CollectionChanged += (_, e) =>
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // The bottom anchor is reset to the form's bottom so the restack starts from there
                // again; the right anchor is left as it was.
                mainFormBounds = mainForm.RectangleToScreen(mainForm.ClientRectangle);
                _bottomCoordinate = mainFormBounds.Bottom / GetScale(mainForm);
                RecalculateMessagesLocation();
            }
        };

        // Either event re-anchors and repositions all open popups.
        mainForm.LocationChanged += OnMainFormChanged;
        mainForm.Resize += OnMainFormChanged;
    }

    public void ShowMessageOnce(MessageItem messageItem, Image image)
    {
        ShowMessageOnce(messageItem, true, image);
    }

    public void ShowWarningMessageOnce(MessageItem messageItem)
    {
        ShowMessageOnce(messageItem, true, JalmenexSystemImages.Exclamation);
    }

    private void ShowMessageOnce(MessageItem messageItem, bool isAutoHide, Image image)
    {
        // An equal message that is still open is not shown again.
        if (CheckNotify(messageItem)) return;

        ShowSystemMessage(messageItem, isAutoHide, image);
    }

    public void ShowInformationMessages(IEnumerable<InformationMessageItem> informationMessages)
    {
        // Only one information message is shown at a time; each close shows the next lowest Order.
        // An empty sequence shows nothing.
        _informationMessages = informationMessages.ToList();
        if (_informationMessages.Count == 0) return;
        ShowInformationMessage(_informationMessages.MinBy(item => item.Order)!);
    }

    /// <summary>
    /// Builds the popup from the item with the app title and the HTML message converted to XAML. It
    /// hides after the item's own MessageTime seconds.
    /// </summary>
    public void ShowInformationMessage(InformationMessageItem informationMessageItem)
    {
        InformationMessageViewModel viewModel = new(informationMessageItem.Uid,
            Brand.Current.AppTitle,
            HtmlToXaml.HtmlToXamlConverter.ConvertHtmlToXaml(informationMessageItem.Message, true),
            informationMessageItem.NameLink,
            informationMessageItem.Link,
            JalmenexSystemImages.Information);

        InformationMessageWindow view = new()
        {
            DataContext = viewModel
        };

        InformationMessagePresenter presenter = new(view, viewModel, new TimerWrapper()!,
            TimeSpan.FromSeconds(informationMessageItem.MessageTime), _writeToFileService, _startProcessService);

        // The list is shared; once a new ShowInformationMessages call replaces the queue, this
        // close handler leaves the new queue alone.
        List<InformationMessageItem>? queue = _informationMessages;
        view.Closed += () =>
        {
            if (!ReferenceEquals(queue, _informationMessages)) return;
            // This item is removed first, so the next MinBy picks the next-lowest Order.
            _informationMessages!.Remove(informationMessageItem);
            if (_informationMessages.Any())
            {
                ShowInformationMessage(_informationMessages.MinBy(item => item.Order)!);
            }
        };
        ShowPopupMessage(view, presenter);
    }

    public IPopupMessageView ShowUpdateMessage(UpdateMessageItem messageItem, Image image)
    {
        UpdateMessageViewModel viewModel = new(
            messageItem.Title,
            HtmlToXaml.HtmlToXamlConverter.ConvertHtmlToXaml(messageItem.Message, true),
            image,
            messageItem.Link!);

        UpdateMessageWindow view = new() { DataContext = viewModel };
        // The presenter needs the main form as both IWindow and IStatusBarOwner; if either is
        // missing, InvalidOperationException is thrown before anything is shown.
        UpdateMessagePresenter presenter = new(view, viewModel, new TimerWrapper()!,
            TimeSpan.FromSeconds(DefaultMessageTime), _runUpdateService,
            (_mainForm as IWindow) ?? throw new InvalidOperationException(),
            (_mainForm as IStatusBarOwner) ?? throw new InvalidOperationException());

        ShowPopupMessage(view, presenter);
        return view;
    }

    public void ShowSystemMessage(MessageItem messageItem, bool isAutoHide, Image image)
    {
        // InfiniteTimeSpan keeps the popup open until it is closed by hand.
        var hideInterval = isAutoHide
            ? TimeSpan.FromSeconds(DefaultMessageTime)
            : System.Threading.Timeout.InfiniteTimeSpan;

        var viewModel = new SystemMessageViewModel(messageItem.Title,
            HtmlToXaml.HtmlToXamlConverter.ConvertHtmlToXaml(messageItem.Message, true), image);
        var view = new SystemMessageWindow { DataContext = viewModel };
        var presenter = new SystemMessagePresenter(view, viewModel, new TimerWrapper()!,
            hideInterval, messageItem.HyperLinkCommands);

        // The item is tracked only while its popup is open, so ShowMessageOnce can show it again
        // after it closes.
        _systemMessageItems.Add(messageItem);
        view.Closed += () => _systemMessageItems.Remove(messageItem);
        ShowPopupMessage(view, presenter);
    }

    private void ShowPopupMessage(Window view, BasePopupMessagePresenter presenter)
    {
        // Setting the WinForms handle as owner keeps the WPF popup above the main form.
        WindowInteropHelper ownerWindow = new(view) { Owner = _mainForm.Handle };
        // Placement is queued at Render priority, so it runs after presenter.Show below, when the
        // window's ActualWidth and ActualHeight can be read.
        view.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
        {
            DetermineMessageStartupLocation(view);
            _activeMessages.Add(view);
        }));
        // Removal fires the CollectionChanged handler, which restacks the other popups.
        view.Closed += (_, _) => _activeMessages.Remove(view);
        presenter.Show();
    }

    private void DetermineMessageStartupLocation(Window view)
    {
        // Aligns the popup's right edge with the form's right edge and its bottom with the current
        // anchor, then raises the anchor to the popup's top.
        view.Left = _rightCoordinate - view.ActualWidth;
        view.Top = _bottomCoordinate - view.ActualHeight;
        _bottomCoordinate = view.Top;
    }

    private void RecalculateMessagesLocation()
    {
        // Walks the popups in the order they were added, so the oldest sits lowest and each one
        // stacks above the previous.
        _activeMessages.ForEach((Window view) =>
        {
            var newTop = _bottomCoordinate - view.ActualHeight;
            ((IPopupMessageView)view).MoveTo(newTop);
            _bottomCoordinate = newTop;
        });
    }

    private void OnMainFormChanged(object? sender, EventArgs e)
    {
        var mainFormBounds = _mainForm.RectangleToScreen(_mainForm.ClientRectangle);
        var scale = GetScale(_mainForm);
        _bottomCoordinate = mainFormBounds.Bottom / scale;
        _rightCoordinate = mainFormBounds.Right / scale;
        // Every popup is placed again from the fresh anchors, left and top both, in the order they
        // were added.
        _activeMessages.ForEach(DetermineMessageStartupLocation);
    }

    private static double GetScale(System.Windows.Forms.Control control)
    {
        // The horizontal DPI of a Graphics created for the control is used for both axes.
        using var graphics = control.CreateGraphics();
        return graphics.DpiX / DefaultDpi;
    }

    private bool CheckNotify(MessageItem messageItem)
    {
        // Matching uses MessageItem's Equals, not reference identity.
        return _systemMessageItems.Any(item => Equals(item, messageItem));
    }
}
