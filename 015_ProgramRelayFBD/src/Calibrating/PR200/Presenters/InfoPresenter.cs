/*
 * Feeds the last input calibration page its title, icon, message and a summary of coefficients.
 * GetFinishMessage reads the shared model when it is called, so it shows whatever the final
 * measurement page wrote.
 */
using System.Drawing;
using System.Globalization;
using ProgramRelayFBD.Calibrating.PR200.Models;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters;

/// <summary>
/// Последняя страница калибровки входов: сообщение и записанные коэффициенты каналов.
/// </summary>
public sealed class InfoPresenter : IInfoPresenter
{
    private readonly string _title;
    private readonly string _message;
    private readonly AnalogInputsModel _model;
    private readonly bool _isWarning;

    public InfoPresenter(string title, string message, AnalogInputsModel model, bool isWarning)
    {
        _title = title;
        _message = message;
        _model = model;
        _isWarning = isWarning;
    }

    public string GetTitle() => _title;

    /// <summary>
    /// The warning icon is used only when the page was built as a warning. Otherwise the
    /// information icon is shown.
    /// </summary>
    public Image GetImage() => (_isWarning ? SystemIcons.Warning : SystemIcons.Information).ToBitmap();

    public string GetMessage() => _message;

    public string GetFinishMessage()
    {
        // Writes one line per channel, ordered by channel and numbered from 1, in invariant G6
        // format; for example, channel 0 with gain 1.0025 and offset -0.013 gives "Вход 1: k =
        // 1.0025, b = -0.013". With no coefficients the text is empty.
        return string.Join(Environment.NewLine, _model.Coefficients.OrderBy(item => item.Key).Select(item =>
            string.Format(CultureInfo.InvariantCulture, "Вход {0}: k = {1:G6}, b = {2:G6}", item.Key + 1, item.Value.Gain, item.Value.Offset)));
    }
}
