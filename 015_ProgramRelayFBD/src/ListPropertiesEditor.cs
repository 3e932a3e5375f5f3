/*
 * Shows a drop-down control over the display-name property list of a diagram element. If any item
 * reports itself modified after the drop-down closes, it raises the element's property-changed
 * notification toward the form view that hosts the drawing. The value itself is returned
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD;

public class ListPropertiesEditor: UITypeEditor
{
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context != null 
            && provider != null 
            && provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService service)
        {
            if (context.Instance is Element.PropertyElement property)
            {
                // The control receives this same list, and IsModified is checked on it after the
                // drop-down closes.
                var items = property.ListDisplayNameProperties;
                var control = new ListPropertiesControl(items) {Tag = service};                     
                service.DropDownControl(control);

                if (items.Any(item => item.IsModified))
                {
                    //В полное отображение отправляем сигнал об успешной редакции
                    var form = property.ParentElement.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
                    // If the drawing, its main view or a hosting form view is missing, no
                    // notification is sent.
                    if (form != null)
                        property.OnPropertyChanged(form);
                }
            }
        }

        return base.EditValue(context, provider, value);
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // A drop-down whenever a context exists.
        return context == null ? base.GetEditStyle(context) : UITypeEditorEditStyle.DropDown;
    }
}
