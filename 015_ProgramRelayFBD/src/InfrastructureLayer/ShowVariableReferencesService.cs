/*
 * Opens a modal dialog listing the references to a variable, either read-only or editable, through
 * one shared instance. Both public entry points funnel into a private method. That method builds a
 * fixed-width form, gathers the variable's references through an optional filter (plus element
 * references for arrays) and hosts a presenter-backed view in the form. While the dialog is open,
 * a domain-event handler removes each reference reported as reset from the variable, and the
 * handler is disposed when the dialog returns.
 */
using System.Linq;
using System.Windows.Forms;
using DomainTemplates;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using DomainEvents = DomainTemplates.DomainEvents;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class ShowVariableReferencesService : IVariableReferenceService
    {
        /// <summary>
        /// The private constructor makes this property the only way to obtain the service.
        /// </summary>
        public static IVariableReferenceService Instance { get; } = new ShowVariableReferencesService();

        private ShowVariableReferencesService()
        {
        }

        public DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, System.Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
        {
            return Show(variableInfo, displayedText, owner, false, referenceFilter);
        }

        public DialogResult Edit(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, System.Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
        {
            return Show(variableInfo, displayedText, owner, true, referenceFilter);
        }

        private DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, bool allowEdit, System.Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
        {
            using NForm form = new NForm
            {
                ShowIcon = false,
                Width = 450,
                FormBorderStyle = FormBorderStyle.FixedSingle,
                MaximizeBox = false,
                ShowInTaskbar = false,
                Text = string.Format(Resources.RefsCollectorTitle, variableInfo.NameVariable),
                StartPosition = FormStartPosition.CenterParent,
            };

            // The same filter applies to both the variable's own references and array element
            // references; null keeps them all.
            var references = referenceFilter == null ? variableInfo.GetReferences().ToList() : variableInfo.GetReferences().Where(referenceFilter).ToList();

            if (variableInfo is IArrayVariableInfo a)
            {
                // Element references are appended after the variable's own references, so they
                // appear later in the list.
                references.AddRange(referenceFilter == null ? a.GetElementsReferences() : a.GetElementsReferences().Where(referenceFilter));
            }

            // The close command given to the presenter closes the form, which ends ShowDialog and
            // returns its result.
            var variableReferenceCollectorPresenter =
                new VariableReferenceCollectorPresenter(references, displayedText, new ActionCommand(form.Close));

            var control = new VariableReferenceCollectorView(variableReferenceCollectorPresenter, allowEdit) { Dock = DockStyle.Fill };
            form.Controls.Add(control);

            // The view is disposed explicitly when the form is disposed at the end of the using
            // block.
            form.Disposed += (_, _) => control.Dispose();

            // The handler is registered before ShowDialog and disposed after it returns, so reset
            // events change this variable only while its dialog is open.
            using var handler =
                DomainEvents
                    .RegisterHandler<VariableReferenceWasReseted>(@event => variableInfo.RemoveVariableReference(@event.Reference));

            return form.ShowDialog(owner);
        }
    }
}
