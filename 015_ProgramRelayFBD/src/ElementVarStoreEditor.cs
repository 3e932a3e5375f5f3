/*
 * Shows a drop-down list of diagram elements in the property grid and picks one with a click.
 * GetElements supplies the items; by default these are the ElementVarSTORE elements on the active
 * layer with a non-empty string form, and derived editors override it. Hovering selects the row
 * under the mouse, leaving the list clears the selection, and a click closes the drop-down, so the
 * row under the mouse at click time is the result. The chosen tag is written into an
 * IValueProperty value or returned directly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.Collections;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD;

internal class ElementVarStoreEditor: UITypeEditor
{
    /// <summary>
    /// Upper limit on the list height in pixels; shorter lists shrink to their preferred height.
    /// </summary>
    private const int MaxHeight = 200;

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));            
        if (service != null)
        { 
            // Tag carries the editor service so box_MouseClick can close the drop-down from inside
            // the list.
            using var box = new NListBox
            {
                Border = { Style = Nevron.UI.BorderStyle3D.FixedSingle },
                Sorted = true,
                ColumnOnLeft = false,
                Tag = service
            };
            foreach (var el in GetElements(context))
                box.Items.Add(el);

            // The width is the preferred width and the height is capped, e.g. a preferred height
            // of 350 gives 200 and 120 stays 120.
            box.Size = new System.Drawing.Size(box.PreferredSize.Width, Math.Min(MaxHeight, box.PreferredSize.Height));
                  
            box.MouseClick += box_MouseClick;
            box.MouseMove += box_MouseMove;
            box.MouseLeave += box_MouseLeave;
            
            // This call blocks until the drop-down closes, so the selection is read only after it
            // returns.
            service.DropDownControl(box);

            box.MouseClick -= box_MouseClick;
            box.MouseMove -= box_MouseMove;
            box.MouseLeave -= box_MouseLeave;

            // SelectedItem is set only if the mouse was over a row at close time, because leaving
            // the list clears the selection.
            if (box.SelectedItem != null)
            {
                // An IValueProperty is updated in place and then passed on to base.EditValue.
                if (value is IValueProperty targetValueProperty)
                    targetValueProperty.Value = box.SelectedItemTag;
                else
                    //Возвращаем полезное значение, а в PropertyTypeDescriptor.CreateEditValue идет проверка на Null.
                    //Полезное значение устанавливается внутри таблицы переменных в PropertyElement.SetValue(). 
                    return box.SelectedItemTag;
            }
        }

        return base.EditValue(context, provider, value);
    }

    /// <summary>
    /// Clearing here means closing the drop-down after the mouse has left the list returns no
    /// selection.
    /// </summary>
    private static void box_MouseLeave(object sender, EventArgs e)
    {
        ((ListBox)sender).SelectedItem = null;
    }

    private static void box_MouseMove(object sender, MouseEventArgs e)
    {
        var listBox = (ListBox)sender;
        // IndexFromPoint is negative over empty space below the rows, so the last hovered row
        // stays selected there.
        var index = listBox.IndexFromPoint(e.Location);
        if (index >= 0)
            if (listBox.SelectedIndex != index)
                listBox.SelectedIndex = index;
    }

    private static void box_MouseClick(object sender, MouseEventArgs e)
    {
        var box = (ListBox)sender;
        var service = (IWindowsFormsEditorService)((Control)sender).Tag;
        //Отцепление нужно произойти до того, как будет вызван CloseDropDown.
        box.MouseLeave -= box_MouseLeave;                
        service.CloseDropDown();
    }
        
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
    }

    /// <summary>
    /// Yields nothing when no drawing document is active.
    /// </summary>
    protected virtual IEnumerable GetElements(ITypeDescriptorContext context)
    {
        var doc = Program.MainForm.GetActiveDocument<NDrawingDocument>();
        if (doc != null)
        {
            var elements = doc.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof (ElementVarSTORE)));
            foreach (ElementVarSTORE el in (NList)elements)
                if (!string.IsNullOrEmpty(el+""))
                    yield return el;
        }
    }
}
