/*
 * Opens a modal color dialog that starts from the current color and, on OK, replaces the value
 * with a new ValuePropertyColor. On cancel, or without the editor service, the value passes
 * through unchanged.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ProgramRelayFBD;

public sealed class ColorEditor : DialogEditor
{        
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
        var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (service != null)
        {
            // The value must be a ValuePropertyColor whose Value holds a Color, since both casts
            // throw otherwise.
            using var colorDialog = new ColorDialog
            {
                Color = (System.Drawing.Color)((ValuePropertyColor)value).Value
            };
            if (colorDialog.ShowDialog() == DialogResult.OK)              
                value = new ValuePropertyColor(colorDialog.Color);
        }
        return base.EditValue(context, provider, value);
    }
}
