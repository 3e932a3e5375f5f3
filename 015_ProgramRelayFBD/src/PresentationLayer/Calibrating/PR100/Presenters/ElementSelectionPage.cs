/*
 * Lets the user choose between calibrating the analog inputs and the analog outputs. On Next it
 * disables the device logic and reads the parameters once, then replaces the later pages with
 * those for the chosen kind. When the page is disposed after that preparation, it writes the
 * parameters back and enables the logic again.
 */
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Views;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Первая страница: входы или выходы. По "Далее" логика прибора отключается, настройки входов
/// запоминаются, и за страницей встают страницы выбранной калибровки; когда мастер закрывается,
/// настройки пишутся обратно и логика включается.
/// </summary>
public class ElementSelectionPage : WizardPageBase
{
    private readonly IElementSelectionPresenter _presenter;
    private readonly RadioButton _inputs;
    private readonly RadioButton _outputs;
    /// <summary>
    /// True from a successful preparation until disposal, so going back and pressing Next again
    /// does not repeat the preparation.
    /// </summary>
    private bool _started;

    public ElementSelectionPage(IElementSelectionPresenter presenter) : base("Калибровка")
    {
        _presenter = presenter;
        AddLabel("Выберите, что калибровать:");
        _inputs = AddRow(new RadioButton { Text = "Аналоговые входы", Checked = true });
        _outputs = AddRow(new RadioButton { Text = "Аналоговые выходы" });
    }

    protected bool OutputsEnabled
    {
        get => _outputs.Enabled;
        set => _outputs.Enabled = value;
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
            // If ReadPouParameters throws after DisableLogic, _started stays false, so disposal
            // does not enable the logic again and the next Next repeats both calls.
            if (!_started)
            {
                _presenter.DisableLogic();
                _presenter.ReadPouParameters();
                _started = true;
            }

            // Clearing first means switching between inputs and outputs drops the pages of the
            // earlier choice.
            DynamicWizard.RemoveAllPagesAfter(this);
            if (_inputs.Checked)
            {
                DynamicWizard.AddPages(new[] { _presenter.CreateInputCalibrationTypeSelection() });
                // The extended pages are given the wizard's FireWizardNext.
                DynamicWizard.AddPages(_presenter.GetExtendedPages(DynamicWizard.FireWizardNext));
                return true;
            }

            _presenter.PrepareAnalogOutputsCalibrating();
            var pages = _presenter.GetOutputPages().ToList();
            DynamicWizard.AddPages(pages);
            // With no output pages the wizard stays here, although the preparation for outputs has
            // run.
            return pages.Count > 0;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && _started)
        {
            // Reset before the calls, so a second Dispose does not write again, even after a
            // failure.
            _started = false;
            try
            {
                _presenter.WritePouParameters();
                _presenter.EnableLogic();
            }
            catch (InvalidOperationException ex)
            {
                // The error is shown rather than rethrown, so the base disposal still runs.
                ShowError(ex.Message);
            }
        }

        base.Dispose(disposing);
    }
}
