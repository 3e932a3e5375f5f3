/*
 * Lets the user pick a sensor model, the inputs to calibrate and a filter time, keeping the
 * controls in step with the presenter. Changing the model writes it to the presenter and reloads
 * the channel list and the filter text from it. On Next the checks and the filter text are copied
 * back, the presenter builds the next page, and that page replaces any pages already after this
 * one.
 */
using System.Windows.Forms;
using ProgramRelayFBD.Calibrating.PR200.Views;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Выбор датчика, входов и фильтра; по "Далее" за страницей встает страница эталонов.
/// </summary>
public sealed class CalibrationTypeSelectionPage : WizardPageBase
{
    private readonly ICalibrationTypeSelectionPresenter _presenter;
    private readonly ComboBox _models;
    private readonly CheckedListBox _channels;
    private readonly TextBox _filter;

    public CalibrationTypeSelectionPage(ICalibrationTypeSelectionPresenter presenter) : base("Калибровка аналоговых входов")
    {
        _presenter = presenter;
        AddLabel("Тип датчика:");
        _models = AddRow(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
        _models.Items.AddRange(presenter.PossbileModels.ToArray<object>());
        AddLabel("Входы:");
        _channels = AddRow(new CheckedListBox { CheckOnClick = true, Height = 80 });
        AddLabel("Фильтр, с:");
        _filter = AddRow(new TextBox());
        // Set before the handler is attached, so this initial selection does not reset the
        // presenter's channels.
        _models.SelectedItem = presenter.SelectedModel;
        _models.SelectedIndexChanged += (_, _) =>
        {
            _presenter.SelectedModel = (ICalibrationModel)_models.SelectedItem;
            // The presenter's SelectedModel setter replaces its channel presenters and filter
            // text, so both controls are reloaded from it.
            ShowChannels();
        };
        ShowChannels();
    }

    private void ShowChannels()
    {
        _channels.Items.Clear();
        foreach (var channel in _presenter.ChannelPresenters)
            _channels.Items.Add(channel, channel.IsSelected);
        _filter.Text = _presenter.FilterValue;
    }

    public override bool StepForward()
    {
        foreach (var channel in _presenter.ChannelPresenters)
            channel.IsSelected = _channels.CheckedItems.Contains(channel);
        _presenter.FilterValue = _filter.Text;
        try
        {
            var page = _presenter.CreateCalibrationPointsSettings();
            // Pages are replaced only after the presenter succeeds, so a validation error leaves
            // the later pages in place.
            DynamicWizard.RemoveAllPagesAfter(this);
            DynamicWizard.AddPages(new[] { page });
            return true;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }
}
