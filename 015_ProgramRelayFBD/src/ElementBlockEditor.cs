/*
 * Supplies the memory block elements on the active diagram layer to the ElementVarStoreEditor
 * drop-down. A block is listed only if it has at least one non-empty function-block name on the
 * side that matches the edited element: store names when the parent is exactly ElementStoreFB,
 * load names otherwise.
 */
using System.Collections;
using System.ComponentModel;

namespace ProgramRelayFBD;

/// <summary>
/// Для свойств блоков памяти.
/// </summary>
internal class ElementBlockEditor: ElementVarStoreEditor
{
    protected override IEnumerable GetElements(ITypeDescriptorContext context)
    {
        var doc = Program.MainForm.GetActiveDocument<Nevron.Diagram.NDrawingDocument>();
        if (doc == null) yield break;

        var info = (Element.PropertyElement)context.Instance;
        // This is an exact type comparison, so a subclass of ElementStoreFB is treated as the load
        // side.
        var isStored = info.ParentElement.GetType() == typeof(ElementStoreFB);
        var els = doc.ActiveLayer.Children(new Nevron.Filters.NInstanceOfTypeFilter(typeof (ElementBlock)));
        foreach (ElementBlock el in (Nevron.Collections.NList)els)
        {
            var fbs = isStored ? el.StoreVariableFbNames : el.LoadVariableFbNames;
            if (fbs != null)
                if (fbs.Exists(item => !string.IsNullOrEmpty(item)))
                    yield return el;
        }
    }
}
