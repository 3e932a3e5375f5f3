/*
 * A closing page whose title, image and message come from the presenter once, at construction. Its
 * finish text is read again from the presenter each time the page is activated.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.Calibrating.PR200.Views;

/// <summary>
/// Итог калибровки: сообщение и то, что записано в прибор.
/// </summary>
public sealed class InfoPage : WizardPageBase
{
    private readonly IInfoPresenter _presenter;
    private readonly Label _finish;

    public InfoPage(IInfoPresenter presenter) : base(presenter.GetTitle())
    {
        _presenter = presenter;
        AddRow(new PictureBox { Image = presenter.GetImage(), SizeMode = PictureBoxSizeMode.AutoSize });
        AddRow(new Nevron.UI.WinForm.Controls.NRichTextLabel { Text = presenter.GetMessage() });
        _finish = AddLabel(string.Empty);
    }

    public override void Activate()
    {
        _finish.Text = _presenter.GetFinishMessage();
    }
}
