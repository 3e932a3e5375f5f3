/*
 * Declares Show and Edit with identical parameters, each returning a WinForms DialogResult. Both
 * take an optional owner and an optional predicate over BaseReferenceToVariableDescriptor, and
 * both default to null.
 */
using System;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IVariableReferenceService
    {
        DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner = null, Func<BaseReferenceToVariableDescriptor,bool> referenceFilter = null);

        DialogResult Edit(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner = null, Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null);
    }
}
