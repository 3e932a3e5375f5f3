using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Shows the weekday mask settings as a drop-down.
    /// </summary>
    public class MaskWeekEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                var service = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
                if (service != null)
                {
                    // The control gets the service through Tag to close the drop-down; the value
                    // is edited in place and returned unchanged, so the main window is told, and
                    // the grid shows the value again, here.
                    var box = new SettingMaskControl(value) {Tag = service};
                    service.DropDownControl(box);
                    box.Dispose();
                    (context.Instance as PropertyBase)?.OnPropertyChanged(Program.MainForm);
                    Program.MainForm.RefreshPropertiesPanel();
                }
            }
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return context != null ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
        }
    }
}
