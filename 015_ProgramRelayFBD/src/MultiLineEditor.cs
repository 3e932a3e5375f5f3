/*
 * Two drop-down editors, one for plain strings and one for ValueProperty objects, show a 250×250
 * multiline TextBox inside the property grid. After it closes, each writes the text to the
 * instance through the PropertyDescriptor and also returns it. Both need a context with a
 * PropertyDescriptor.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace ProgramRelayFBD {

    internal sealed class MultilineTextEditor : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) => UITypeEditorEditStyle.DropDown;

        public override object EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object value) {
            var service = (IWindowsFormsEditorService?)provider?.GetService(typeof(IWindowsFormsEditorService));
            using var textEditorBox = new TextBox {
                Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Width = 250, Height = 250, BorderStyle = BorderStyle.None, Text = (string)value, AcceptsReturn = true
            };
            // Select with length zero puts the caret after the last character with nothing
            // selected, so typing appends instead of replacing the whole text.
            textEditorBox.GotFocus += (_, _) => textEditorBox.Select(textEditorBox.Text?.Length ?? default, default);
            // This blocks until the drop-down closes; with no editor service the box is never
            // shown and the original text is written back.
            service?.DropDownControl(textEditorBox);
            string propertyValueString = textEditorBox.Text ?? throw new InvalidOperationException();
            // The value is stored here directly as well as being returned to the grid.
            context!.PropertyDescriptor!.SetValue(context.Instance, propertyValueString);
            return propertyValueString;
        }

    }

    internal sealed class MultilineTextValuePropertyEditor : UITypeEditor {

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) => UITypeEditorEditStyle.DropDown;

        public override object EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object value) {
            var service = (IWindowsFormsEditorService?)provider?.GetService(typeof(IWindowsFormsEditorService));
            // The wrapped Value is cast to string, so this editor only handles ValueProperty
            // objects that hold a string or null.
            using var textEditorBox = new TextBox {
                Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Width = 250, Height = 250, BorderStyle = BorderStyle.None, Text = (string)((ValueProperty)value).Value, AcceptsReturn = true
            };
            textEditorBox.GotFocus += (_, _) => textEditorBox.Select(textEditorBox.Text?.Length ?? default, default);
            service?.DropDownControl(textEditorBox);
            // A new ValueProperty is built from the text rather than changing the one passed in.
            var propertyValue = new ValueProperty(textEditorBox.Text ?? throw new InvalidOperationException());
            context!.PropertyDescriptor!.SetValue(context.Instance, propertyValue);
            return propertyValue;
        }

    }

}
