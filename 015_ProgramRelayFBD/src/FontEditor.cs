/*
 * Opens a modal font dialog that starts from a Font built from the stored name, size and style. On
 * OK, the value is replaced with a ValuePropertyFont made from the chosen font. Without a context,
 * a provider or the editor service, the value is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD;

public class FontEditor: UITypeEditor
{
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context != null
            && provider != null
            && provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
        {
            // The value must be a ValuePropertyFont holding a FontValue, since both casts throw
            // otherwise.
            var fontValue = (FontValue)((ValuePropertyFont)value).Value;
            using var fontDialog = new FontDialog();
            // This starting Font and the dialog are both disposed when the method returns.
            using var font = new Font(fontValue.Name, fontValue.Size, fontValue.Style);
            fontDialog.Font = font;

            if (fontDialog.ShowDialog() == DialogResult.OK)  
                value = new ValuePropertyFont(FontValue.FromFont(fontDialog.Font));
        }
        return base.EditValue(context, provider, value);
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Modal only when a context is given; otherwise the base style applies.
        return context != null ? UITypeEditorEditStyle.Modal : base.GetEditStyle(context);
    }
}
