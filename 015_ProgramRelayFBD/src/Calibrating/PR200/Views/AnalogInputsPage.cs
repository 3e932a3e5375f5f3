/*
 * Shows the Windows Forms page where the user sets up input calibration: sensor type, channels,
 * reference values, filter and extra resistor. A change of sensor type goes from the combo box to
 * the presenter's TypeSensor, whose TypeSensorChanged event makes ShowModel refill the fields.
 * StepForward copies the fields into the presenter and applies them, showing any error and staying
 * on the page. Otherwise it prepares the device and records that, so that Cancel can restore it.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Calibrating.PR200.Views;

/// <summary>
/// Настройка калибровки входов: тип датчика, входы, эталоны точек, фильтр и доп. резистор. По
/// "Далее" входы настраиваются для калибровки.
/// </summary>
public sealed class AnalogInputsPage : WizardPageBase
{
    private readonly IAnalogInputsPresenter _presenter;
    private readonly Device _device;
    private readonly ComboBox _typeSensor;
    private readonly CheckedListBox _channels;
    private readonly TextBox _min;
    private readonly TextBox _mid;
    private readonly TextBox _max;
    private readonly TextBox _filter;
    private readonly TextBox _resistor;
    private readonly Label _unit;
    /// <summary>
    /// Set only after the device has been prepared, so Cancel restores the device only if it was
    /// changed.
    /// </summary>
    private bool _prepared;

    public AnalogInputsPage(IAnalogInputsPresenter presenter, Device device) : base("Калибровка аналоговых входов")
    {
        _presenter = presenter;
        _device = device;
        AddLabel("Тип датчика:");
        _typeSensor = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(NListBoxItem.Text) });
        _typeSensor.Items.AddRange(presenter.GetTypeSensorItems().ToArray<object>());
        AddLabel("Входы:");
        _channels = AddRow(new CheckedListBox { CheckOnClick = true, Height = 80 });
        for (var i = 0; i < presenter.AnalogueInputCount; i++)
            _channels.Items.Add("Вход " + (i + 1), presenter.Channels.Contains(i));
        _unit = AddLabel(string.Empty);
        AddLabel("Минимальное значение сигнала:");
        // Whether the min and mid fields are enabled is fixed here from the model's Points and
        // does not change later.
        _min = AddRow(new TextBox { Enabled = presenter.MeasuringMinPointEnabled });
        AddLabel("Среднее значение сигнала:");
        _mid = AddRow(new TextBox { Enabled = presenter.MeasuringMidPointEnabled });
        AddLabel("Максимальное значение сигнала:");
        _max = AddRow(new TextBox());
        AddLabel(string.Format("Фильтр, с ({0} - {1}):", presenter.MinMaxFilterValues.Item1, presenter.MinMaxFilterValues.Item2));
        _filter = AddRow(new TextBox());
        AddLabel("Доп. резистор:");
        _resistor = AddRow(new TextBox());

        // The initial selection is made before the handler is attached, so it does not reset the
        // model.
        _typeSensor.SelectedItem = _typeSensor.Items.Cast<NListBoxItem>().FirstOrDefault(item => Equals(item.Tag, presenter.TypeSensor));
        _typeSensor.SelectedIndexChanged += (_, _) =>
        {
            if (_typeSensor.SelectedItem is NListBoxItem item)
                _presenter.TypeSensor = (EnumTypeSensor)item.Tag;
        };
        // Refilling on this event makes a type change show the new defaults and unit, and enable
        // or disable the resistor field.
        presenter.TypeSensorChanged += (_, _) => ShowModel();
        ShowModel();
    }

    private void ShowModel()
    {
        _unit.Text = "Единица: " + _presenter.GetCurrentUnit();
        _min.Text = _presenter.MinSignal;
        _mid.Text = _presenter.MidSignal;
        _max.Text = _presenter.MaxSignal;
        _filter.Text = _presenter.TimeFilter;
        _resistor.Text = _presenter.AdditionalResistorValue;
        _resistor.Enabled = _presenter.IsAdditionalResistorRequired;
    }

    public override bool StepForward()
    {
        // Every field is copied, including disabled ones. Validate ignores fields for points that
        // are disabled and the resistor when it is not needed.
        _presenter.MinSignal = _min.Text;
        _presenter.MidSignal = _mid.Text;
        _presenter.MaxSignal = _max.Text;
        _presenter.TimeFilter = _filter.Text;
        _presenter.AdditionalResistorValue = _resistor.Text;
        // CheckedIndices are zero-based and are passed on unchanged as channel numbers.
        _presenter.Channels = _channels.CheckedIndices.Cast<int>().ToArray();
        _presenter.Apply();
        // After a validation error, nothing has been written to the model or the device.
        if (_presenter.Error != null)
        {
            ShowError(_presenter.Error);
            return false;
        }

        try
        {
            // Only InvalidOperationException is shown to the user; any other exception propagates.
            _presenter.PrepareToCalibrating(_device);
            _prepared = true;
            return true;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }

    public override void OnCancel()
    {
        // Restoring passes a cancelled flag, so the readings are also cleared.
        if (_prepared)
            _presenter.RestoreDeviceParameters(_device, true);
    }
}
