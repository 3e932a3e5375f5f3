/*
 * A page for calibrating one analog output at two points. Choosing an output or a signal type
 * passes the choice to the presenter and refreshes the texts for points A and B. The A and B
 * buttons make the presenter drive those points, and the user types the measured values into the
 * boxes below them. On Finish both typed strings go to the presenter unparsed and Apply runs; if
 * Apply throws InvalidOperationException, the error is shown and the wizard stays open.
 */
using System.Windows.Forms;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PRMx3.Views;

/// <summary>
/// Калибровка аналогового выхода: выход выдает эталоны A и B, пользователь вводит намеренное; по
/// "Готово" пишутся коэффициенты.
/// </summary>
public sealed class AnalogOutputsPage : WizardPageBase
{
    private readonly AnalogOutputsPresenter _presenter;
    private readonly TextBox _measuredA;
    private readonly TextBox _measuredB;
    private readonly Label _textA;
    private readonly Label _textB;

    public AnalogOutputsPage(AnalogOutputsPresenter presenter) : base("Калибровка аналоговых выходов")
    {
        _presenter = presenter;
        AddLabel("Выход:");
        var channel = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
        // The item index equals the channel number passed to the presenter: index 0 is channel 0
        // and is shown as output 1.
        for (var i = 0; i < presenter.ChannelCount; i++)
            channel.Items.Add("Выход " + (i + 1));
        AddLabel("Тип сигнала:");
        var type = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
        type.Items.AddRange(new object[] { CalibrationOutputType.Voltage, CalibrationOutputType.Current });
        _textA = AddLabel(string.Empty);
        var setA = AddRow(new Button { Text = "Выдать A" });
        _measuredA = AddRow(new TextBox());
        _textB = AddLabel(string.Empty);
        var setB = AddRow(new Button { Text = "Выдать B" });
        _measuredB = AddRow(new TextBox());

        channel.SelectedIndexChanged += (_, _) => { _presenter.Channel = channel.SelectedIndex; ShowTexts(); };
        type.SelectedIndexChanged += (_, _) => { _presenter.OutputType = (CalibrationOutputType)type.SelectedItem; ShowTexts(); };
        setA.Click += (_, _) => Run(_presenter.SetPointA);
        setB.Click += (_, _) => Run(_presenter.SetPointB);
        // Setting the selections after the handlers are attached fires those handlers. The
        // presenter therefore gets channel 0 and the first type, and both point texts are filled
        // before the page is shown. With no channels, no output is selected.
        if (channel.Items.Count > 0)
            channel.SelectedIndex = 0;
        type.SelectedIndex = 0;
    }

    private void ShowTexts()
    {
        _textA.Text = _presenter.GetPointText(true);
        _textB.Text = _presenter.GetPointText(false);
    }

    /// <summary>
    /// Errors from driving a point are shown, and the page keeps its state, so the user can try
    /// again.
    /// </summary>
    private void Run(Action action)
    {
        try
        {
            action();
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
        }
    }

    public override bool Finish()
    {
        _presenter.MeasuredA = _measuredA.Text;
        _presenter.MeasuredB = _measuredB.Text;
        try
        {
            _presenter.Apply();
            return true;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }
}
