/*
 * A page with one drop-down of sensor types for each analog input of the device. Each activation
 * reads the current sensor type of every input from the device and selects the matching item.
 * Finish writes the selected types back. Items are matched and written by the integer value of the
 * EnumTypeSensor in each item's Tag.
 */
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Calibrating.PR200.Views;

namespace ProgramRelayFBD.Calibrating;

/// <summary>
/// Калибровка выбором: прибор хранит калибровку каждого типа датчика, и для каждого аналогового
/// входа выбирается тип, который прибор берет; по "Готово" выбранное пишется в прибор.
/// </summary>
public sealed class PageSelect : WizardPageBase
{
    private readonly Device _device;
    private readonly List<ComboBox> _types = new();

    public PageSelect(DeviceDescription deviceDescription, Device device) : base("Калибровка")
    {
        _device = device;
        var count = deviceDescription.GetAnalogInputCount();
        var items = AnalogInputsPresenter.CreateTypeSensorItems().ToArray<object>();
        for (var channel = 0; channel < count; channel++)
        {
            AddLabel("Вход " + (channel + 1) + ":");
            var box = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = nameof(NListBoxItem.Text) });
            box.Items.AddRange(items);
            _types.Add(box);
        }
    }

    /// <summary>
    /// Показывает типы датчиков, которые входы берут сейчас.
    /// </summary>
    public override void Activate()
    {
        for (var channel = 0; channel < _types.Count; channel++)
        {
            var parameter = CalibrationParameters.SensorType(channel);
            if (!_device.OpenAndRead(parameter))
            {
                // A failed read shows its error and stops the loop. This input and the ones after
                // it keep their previous selection.
                ShowError(parameter.Error);
                return;
            }

            // The device value is compared as text with the enum's integer value, so a Tag whose
            // value is 2 matches "2". With no match, SelectedItem becomes null and the box is
            // cleared.
            _types[channel].SelectedItem = _types[channel].Items.Cast<NListBoxItem>()
                .FirstOrDefault(item => ((int)(EnumTypeSensor)item.Tag).ToString() == parameter.Value);
        }
    }

    public override bool Finish()
    {
        try
        {
            for (var channel = 0; channel < _types.Count; channel++)
            {
                // Inputs with nothing selected are skipped. A write that throws stops the loop,
                // and inputs before it stay written.
                if (_types[channel].SelectedItem is NListBoxItem item)
                    _device.Write(CalibrationParameters.SensorType(channel).WithValue((int)(EnumTypeSensor)item.Tag));
            }

            return true;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }
}
