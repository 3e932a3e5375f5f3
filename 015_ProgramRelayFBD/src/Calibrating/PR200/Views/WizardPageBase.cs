/*
 * A base for wizard pages that stacks controls top to bottom in one panel filling the page. It
 * gives default IWizardPage behavior: the hooks do nothing, the page is never skipped, and Next
 * and Finish are always allowed. Subclasses build their layout with AddRow and AddLabel, and
 * report errors with ShowError.
 */
using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;

namespace ProgramRelayFBD.Calibrating.PR200.Views;

/// <summary>
/// Страница мастера калибровки: элементы идут сверху вниз, переходы по умолчанию разрешены.
/// </summary>
public class WizardPageBase : UserControl, IWizardPage
{
    private readonly FlowLayoutPanel _panel = new FlowLayoutPanel
    {
        Dock = DockStyle.Fill,
        FlowDirection = FlowDirection.TopDown,
        WrapContents = false,
        AutoSize = true
    };

    public WizardPageBase(string title)
    {
        Title = title;
        AutoSize = true;
        MinimumSize = new Size(420, 200);
        Controls.Add(_panel);
    }

    public IWizard Wizard { get; set; }

    public string Title { get; protected set; }

    /// <summary>
    /// The new modifier hides Control.Tag, so the Tag a page gets through this type or IWizardPage
    /// is separate from the control's own Tag.
    /// </summary>
    public new object Tag { get; set; }

    public virtual bool IsSkip => false;

    /// <summary>
    /// This is null when Wizard is unset or does not implement IWizardDynamic.
    /// </summary>
    protected IWizardDynamic DynamicWizard => Wizard as IWizardDynamic;

    protected T AddRow<T>(T control) where T : Control
    {
        control.AutoSize = control is not TextBox;
        _panel.Controls.Add(control);
        return control;
    }

    /// <summary>
    /// A MaximumSize height of 0 leaves the height unlimited, so long label text wraps at 400
    /// pixels and the label grows downward.
    /// </summary>
    protected Label AddLabel(string text) => AddRow(new Label { Text = text, MaximumSize = new Size(400, 0) });

    protected void ShowError(string message)
    {
        MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, FindForm());
    }

    public virtual void Activate()
    {
    }

    public virtual bool StepForward() => true;

    public virtual bool Finish() => true;

    public virtual void OnGoingToNext()
    {
    }

    public virtual void OnGoneToNext()
    {
    }

    public virtual void OnGoingToPrevious()
    {
    }

    public virtual void OnCancel()
    {
    }
}
