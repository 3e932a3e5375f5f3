/*
 * Base for property editors that open a modal dialog; derived editors supply only EditValue.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace ProgramRelayFBD
{
    public abstract class DialogEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
