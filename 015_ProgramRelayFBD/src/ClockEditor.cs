using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD;

/// <summary>
/// Редактор для СВОЙСТВА СОБЫТИЕ
/// </summary>
public class ClockEditor: UITypeEditor
{
    /// <summary>
    /// Shows the clock settings as a drop-down in the property grid.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context != null
            && provider != null 
            && provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService service)
        {   
            // The service goes in Tag so the control can close the drop-down itself.
            var box = new SettingClockControl(value)
            {
                Tag = service
            };            
            service.DropDownControl(box);
                
            // The control edits the value in place, so change listeners and the main window are
            // told, and the grid shows the value again, explicitly after the drop-down closes.
            if (value is IValueProperty property)
                property.PerformValueChanged();                
            (context.Instance as PropertyBase)?.OnPropertyChanged(Program.MainForm);
            Program.MainForm.RefreshPropertiesPanel();
        }

        return base.EditValue(context, provider, value);

    }
        
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
    }
}
