/*
 * Keeps one date, time and time zone in the model, shows them in a view that this presenter
 * creates, and exchanges them with a device through the host. The constructor first sets the zone
 * to local and then the time to now, and starts a one-second timer that keeps the shown time
 * running. Zone changes shift the stored time by the difference in base UTC offsets, so the
 * wall-clock time follows the new zone. View updates can echo back into the setters here, so the
 * order of model writes and view pushes matters.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using RealTimeClockModule.DomainLayer;
using RealTimeClockModule.Properties;

namespace RealTimeClockModule.ApplicationLayer;

public class DateTimeSettingsPresenter : INodeContainer, IDisposable
{
    private readonly DateTimeSettingsModel _dateTimeModel;
    private readonly IDateTimeSettingsView _mainControl;
    private readonly NTreeNode _treeNode;
    private readonly IDateTimeContainerHost _host;
    /// <summary>
    /// A WinForms timer ticks on the UI thread. Each tick adds one second to the model and pushes
    /// it to the view. This presenter creates the timer and disposes it.
    /// </summary>
    private readonly Timer _dateTimeTimer = new() { Interval = 1000 };

    public DateTimeSettingsPresenter(DateTimeSettingsModel dateTimeModel,  IDateTimeContainerHost host,
        IDateTimeSettingsViewFactory viewFactory)
    {
        _dateTimeModel = dateTimeModel;
        _host = host;
        // The node gets an empty command array, so it offers no commands of its own.
        _treeNode = new TreeNodeEx(this, new NCommand[0]) { Text = Resources.Clock };
        // The view has to exist before the two sync calls below, because both push values into it.
        _mainControl = viewFactory.CreateDateTimeSettingsView(this);
        _dateTimeTimer.Tick += (sender, args) =>
        {
            // The tick advances the stored value instead of reading the clock again, so any zone
            // shift that SyncDateTime applied carries into every later tick.
            _dateTimeModel.DateTime = _dateTimeModel.DateTime.AddSeconds(1);
            _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
        };
        // SyncTimeZone runs first and sets the model zone to local. SyncDateTime then finds a zero
        // offset, takes DateTime.Now unshifted and starts the timer.
        SyncTimeZone();
        SyncDateTime();
    }

    public DateTime DateTime
    {
        get => _dateTimeModel.DateTime;
        // The setter only writes the model and does not push to the view, since the picker
        // handlers are what call it.
        set => _dateTimeModel.DateTime = value;
    }

    public TimeZoneInfo TimeZone
    {
        get => _dateTimeModel.TimeZone;
        set
        {
            // When UpdateTimeZone selects the zone that is already stored, the combo's handler
            // calls back here, and this check returns so the time is not shifted a second time.
            if (_dateTimeModel.TimeZone.Equals(value)) return;
            var offset = GetTimeZoneMillisecondsOffset(value, _dateTimeModel.TimeZone);
            // For example, going from a zone with base offset +1h to one with +3h gives 7,200,000
            // ms, so 12:00 becomes 14:00.
            _dateTimeModel.DateTime = _dateTimeModel.DateTime.AddMilliseconds(offset);
            _dateTimeModel.TimeZone = value;
            _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
        }
    }
    
    /// <summary>
    /// Returns first minus second in milliseconds, using only BaseUtcOffset. For +3h and +1h it
    /// returns 10,800,000 − 3,600,000 = 7,200,000.
    /// </summary>
    private static double GetTimeZoneMillisecondsOffset(TimeZoneInfo first, TimeZoneInfo second)
    {
        if (first.BaseUtcOffset.Equals(second.BaseUtcOffset))
            return 0;
        return first.BaseUtcOffset.TotalMilliseconds - second.BaseUtcOffset.TotalMilliseconds;
    }
    
    
    
    #region INodeContainer implementation
    /// <summary>
    /// There is no setter or initializer, so this stays null.
    /// </summary>
    public Control? TopControl { get; }
    public Control? Content => (Control?)_mainControl;
    public void UpdateTreeNodeText() { }
    public NTreeNode GetTreeNode() => _treeNode;
    public IModelInfo GetModelInfo() => _dateTimeModel;
    /// <summary>
    /// The clock is read through the host, not as device parameters, so there is nothing to take.
    /// </summary>
    public void UpdateModelFromParameters(out string error) => error = string.Empty;
    public ValidationResult ValidateData() => ValidationResult.Success;

    #endregion

    /// <summary>
    /// The presenter created the view and its timer and owns them; views must be IDisposable for
    /// this cast.
    /// </summary>
    public void Dispose()
    {
        _dateTimeTimer.Dispose();
        ((IDisposable)_mainControl).Dispose();
    }
    
    public async Task ReadDateTimeAsync()
    {
        try
        {
            var realDateTime = await _host.ReadDateTimeAsync();
            // The model zone is set before the view is updated, so the combo's echo reaches the
            // equality check in the TimeZone setter and causes no shift.
            _dateTimeModel.DateTime = realDateTime.Date;
            _dateTimeModel.TimeZone = realDateTime.TimeZone;
            _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
            _mainControl.UpdateTimeZone(_dateTimeModel.TimeZone);
        }
        catch (Exception ex) when (ex is DeviceOfflineException or ObjectDisposedException)
        {
            // Both catches show a message and swallow the exception, so an awaiting caller always
            // continues normally.
            _host.ShowMessage(Resources.InvalidReadNoConnection, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
        catch (Exception e)
        {
            _host.ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
    }

    public async Task WriteDateTimeAsync()
    {
        try
        {
            await _host.WriteDateTimeAsync(new RealDateTime(_dateTimeModel.DateTime, _dateTimeModel.TimeZone));
        }
        catch (Exception ex) when (ex is DeviceOfflineException or ObjectDisposedException)
        {
            // As in ReadDateTimeAsync, failures end in a message box and never escape.
            _host.ShowMessage(Resources.InvalidWriteNoConnection, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
        catch (Exception e)
        {
            _host.ShowMessage(e.Message, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        }
    }
    
    public void SyncDateTime()
    {
        // The offset is the model zone minus local. With a model zone of +3h and local at +1h, the
        // time becomes now plus two hours. Anything within 1 ms counts as no shift.
        var offset = GetTimeZoneMillisecondsOffset(TimeZone, TimeZoneInfo.Local);
        _dateTimeModel.DateTime = Math.Abs(offset) <= 1.0 ? DateTime.Now : DateTime.Now.AddMilliseconds(offset);
        // Start is also called when the timer is already running, which leaves it running.
        _dateTimeTimer.Start();
    }

    public void StopSyncDateTime() => _dateTimeTimer.Stop();

    public void SyncTimeZone()
    {
        // The offset runs the other way, local minus model zone. From +3h to local +1h it is
        // −7,200,000 ms, so 14:00 becomes 12:00, and then the zone becomes local.
        var offset = GetTimeZoneMillisecondsOffset(TimeZoneInfo.Local, TimeZone);
        _dateTimeModel.DateTime = Math.Abs(offset) <= 1.0 ? DateTime : DateTime.AddMilliseconds(offset);
        _dateTimeModel.TimeZone = TimeZoneInfo.Local;
        _mainControl.UpdateTimeZone(_dateTimeModel.TimeZone);
        _mainControl.UpdateDateTime(_dateTimeModel.DateTime);
    }
}
