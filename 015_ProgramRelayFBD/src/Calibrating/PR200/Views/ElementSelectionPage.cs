/*
 * A start page that lets the user choose analog inputs or outputs and, on Next, replaces the pages
 * that follow it with the presenter's pages for that choice. Device parameters are read through
 * the presenter once, on the first successful Next. They are written back only when the page is
 * disposed after that read.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating.PR200.Views;

/// <summary>
/// Первая страница: что калибровать, входы или выходы. По "Далее" настройки входов прибора
/// запоминаются, а за страницей встают страницы выбранной калибровки; когда мастер закрывается,
/// запомненные настройки пишутся обратно.
/// </summary>
public sealed class ElementSelectionPage : WizardPageBase
{
    private readonly IElementSelectionPresenter _presenter;
    private readonly Device _device;
    private readonly RadioButton _inputs;
    private readonly List<IWizardPage> _added = new();
    private bool _pouRead;

    public ElementSelectionPage(IElementSelectionPresenter presenter, Device device) : base("Калибровка")
    {
        _presenter = presenter;
        _device = device;
        AddLabel("Выберите, что калибровать:");
        _inputs = AddRow(new RadioButton { Text = "Аналоговые входы", Checked = true });
        AddRow(new RadioButton { Text = "Аналоговые выходы" });
        if (!string.IsNullOrEmpty(presenter.AdditionalInfo))
            AddLabel(presenter.AdditionalInfo);
    }

    /// <summary>
    /// Мастер открывается с одной этой страницей, а с нее идут дальше, а не завершают.
    /// </summary>
    public override void Activate()
    {
        DynamicWizard?.SetFinish(false);
    }

    public override bool Finish() => false;

    public override bool StepForward()
    {
        try
        {
            if (!_pouRead)
            {
                // The flag is set only after the read returns, so a read that throws leaves it
                // false and the next click on Next retries the read.
                _presenter.ReadPouParameters(_device);
                _pouRead = true;
            }

            DynamicWizard.RemovePages(_added);
            // Every page from the last Next leaves the wizard. Pages that GetInputsPages returns
            // are not disposed, because a later Next with inputs checked adds those pages again.
            foreach (var page in _added.Except(_presenter.GetInputsPages()))
                page.Dispose();
            _added.Clear();
            if (_inputs.Checked)
            {
                _presenter.PrepareAnalogInputsCalibrating(_device);
                _added.AddRange(_presenter.GetInputsPages());
                _added.AddRange(_presenter.GetExtendedPages(DynamicWizard.FireWizardNext));
            }
            else
            {
                _presenter.PrepareAnalogOutputsCalibrating(_device);
                _added.AddRange(_presenter.GetOutputPages());
            }

            // With no pages for the choice, Next is refused and the page stays. The previous pages
            // have already been removed by this point.
            if (_added.Count == 0)
                return false;
            DynamicWizard.AddPages(_added);
            return true;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && _pouRead)
        {
            // The flag is cleared before the write, so a second Dispose call, or one after a
            // failed write, does not write again.
            _pouRead = false;
            try
            {
                _presenter.WritePouParameters(_device);
            }
            catch (InvalidOperationException ex)
            {
                ShowError(ex.Message);
            }
        }

        base.Dispose(disposing);
    }
}
