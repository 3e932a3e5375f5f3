/*
 * Wizard page where the user enters the reference value of each calibration point, with one text
 * box per point in the presenter's order.
 */
using System.Globalization;
using System.Windows.Forms;
using ProgramRelayFBD.Calibrating.PR200.Views;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Эталоны точек калибровки; по "Далее" они проверяются, и за страницей встают шаги калибровки.
/// </summary>
internal sealed class CalibrationPointsSettingsPage : WizardPageBase
{
    private readonly CalibrationPointsSettingsPresenter _presenter;
    private readonly List<TextBox> _values = new();

    public CalibrationPointsSettingsPage(CalibrationPointsSettingsPresenter presenter) : base("Калибровка аналоговых входов")
    {
        _presenter = presenter;
        AddLabel(presenter.SensorName);
        var toolTip = new ToolTip();
        foreach (var point in presenter.CalibrationPoints)
        {
            if (!string.IsNullOrEmpty(point.ResistanceDescription))
                AddLabel(point.ResistanceDescription);
            AddLabel(point.Unit);
            var box = AddRow(new TextBox { Text = point.DefaultValue.ToString(CultureInfo.InvariantCulture) });
            toolTip.SetToolTip(box, point.Tooltip);
            _values.Add(box);
        }
    }

    public override bool StepForward()
    {
        for (var i = 0; i < _values.Count; i++)
        {
            // A comma is accepted as the decimal separator, so "5,5" reads as 5.5. Text that
            // cannot be parsed shows that point's tooltip and keeps the page open.
            if (!float.TryParse(_values[i].Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                ShowError(_presenter.CalibrationPoints.ElementAt(i).Tooltip);
                return false;
            }

            // The boxes and UserInput both follow the order of the calibration points, so index i
            // refers to the same point in both.
            _presenter.UserInput[i] = value;
        }

        try
        {
            _presenter.PrepareToCalibrate();
            // Pages added on an earlier pass are removed before the new steps page is added, so
            // going back and forward does not pile them up.
            DynamicWizard.RemoveAllPagesAfter(this);
            DynamicWizard.AddPages(_presenter.CreateFollowingPages());
            return true;
        }
        catch (ArgumentOutOfRangeException ex)
        {
            // An out-of-range reference arrives here with the point's tooltip in its message.
            ShowError(ex.Message);
            return false;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }
}
