/*
 * Marked obsolete. Supplies the ElementVarStoreEditor drop-down with each ElementRetainReading on
 * the active layer whose string form is not empty, and with nothing when no drawing document is
 * active.
 */
using System;
using System.Collections;
using System.ComponentModel;
using ProgramRelayFBD.ElementTypes;

namespace ProgramRelayFBD;

[Obsolete("Устарело")]
internal class ElementRetainEditor: ElementVarStoreEditor
{
    protected override IEnumerable GetElements(ITypeDescriptorContext context)
    {
        var doc = Program.MainForm.GetActiveDocument<Nevron.Diagram.NDrawingDocument>();
        if (doc != null)
        {
            var els = doc.ActiveLayer.Children(new Nevron.Filters.NInstanceOfTypeFilter(typeof (ElementRetainReading)));
            foreach (Element el in (Nevron.Collections.NList)els)
                if (!string.IsNullOrEmpty(el + ""))
                    yield return el;
        }
    }
}
