/*
 * Edits a function-block element's variable reference by opening the variable table through the
 * presenter of the form view that hosts the drawing. The table gets a RAM variables page and, when
 * the factory returns one, a service variables page. Picking a different variable makes it the new
 * value. Keeping the same variable while changing the table only sends a property-changed
 * notification and refreshes the element. Cancel keeps the old value, and the pages are disposed
 * in every case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms.Design;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using VariablePageMode = ProgramRelayFBD.DomainLayer.VariablePageMode;

namespace ProgramRelayFBD;

public sealed class VariableEditor : DialogEditor
{        
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // If context.Instance is not a PropertyElement, null is passed and the value comes back
        // unchanged.
        return base.EditValue(context, provider, 
            EditVariableProperty((BaseVariableInfo) value, context.Instance as Element.PropertyElement));
    }

    internal static BaseVariableInfo EditVariableProperty(BaseVariableInfo value, Element.PropertyElement propertyElement)
    {
        if (propertyElement == null || propertyElement.ParentElement == null) return value;

        var view = propertyElement.ParentElement.Drawing?.GetMainView();
        // A missing main view or form view throws InvalidOperationException, and so does a drawing
        // that is not a DrawingDocument.
        var form = view?.GetParents().OfType<IFormView>().FirstOrDefault()
                    ?? throw new InvalidOperationException();
        var doc = propertyElement.ParentElement.Drawing as DrawingDocument
                  ?? throw new InvalidOperationException();

        // ToList creates the pages once, so the table and the finally block use the same
        // instances.
        var tablePages = CreateTableVariablesPage(form.Presenter.CreateVariablePageFactory(doc), propertyElement.ParentElement.TypeFB).ToList();
        try
        {
            var result = form.Presenter.SelectVariableFromTable(tablePages, value, doc, Resources.String419, form.Window);;
            // A reference comparison, so selecting the very same object counts as no change.
            if (!ReferenceEquals(value, result.InfoVariable))
                return result.InfoVariable;

            //В полное отображение отправляем сигнал об успешной редакции
            //Используем вариант без Item, т.к. значения из таблицы не заливаем в экземпляры fb. экземпляр не изменился
            if (result.IsModified)
            {
                propertyElement.OnPropertyChanged(form);
                propertyElement.Refresh();
            }
        }
        //нажат отмена
        catch (OperationCanceledException){ }
        finally
        {
            foreach (var page in tablePages)
                page.Dispose();
        }

        return value; //оставляем старое свойство
    }

    private static IEnumerable<IVariablesTablePage> CreateTableVariablesPage(IVariablePageFactory pagesFactory, Jalmenex.ProgrammableRelay.FB elementTypeFb)
    {
        yield return pagesFactory.CreateRamVariablesPage(DataGridDefaultBehavior.Instance, VariablePageMode.Default, DomainLayer.VariablePageSelectionMode.Default);
        // The service page flag is true only for RowProcessor; a null page is left out of the
        // table.
        if (pagesFactory.CreateServiceVariablesPage(elementTypeFb == Jalmenex.ProgrammableRelay.FB.RowProcessor) is { } serviceVariablesPage)
            yield return serviceVariablesPage;
    }
}
