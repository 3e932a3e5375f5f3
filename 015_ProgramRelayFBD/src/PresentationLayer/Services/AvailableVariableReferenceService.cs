/*
 * Shows the list of references to one variable in a modal tool window centred on its owner,
 * through a single shared instance. The dialog hosts a VariableReferenceCollectorView whose
 * presenter is built from the variable's references and whose close command closes the dialog.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Services
{
    /// <summary>
    /// Сервис который показывает представление отображающее список ссылок на переменную, если она есть.
    /// </summary>
    internal sealed class AvailableVariableReferenceService : IVariableReferenceService
    {
        /// <summary>
        /// Имплементация паттерна Одиночка.
        /// </summary>
        public static IVariableReferenceService Instance 
        {
            get 
            {
                return _instance;
            }
        }

        /// <summary>
        /// Created once when the type is initialized; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static readonly IVariableReferenceService _instance = new AvailableVariableReferenceService();

        private AvailableVariableReferenceService()
        {
        }

        /// <inheritdoc />
        public DialogResult ShowVariableReferencesView(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner)
        {
            // The form exists only for the duration of the call: ShowDialog blocks until the
            // dialog closes, then the using block disposes it.
            using (var formDialog = new NForm()
            {
                ShowIcon = false,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                Width = 450,
                Text = string.Format(Resources.RefsCollectorTitle, variableInfo.NameVariable)
            })
            {
                var view = new VariableReferenceCollectorView(new VariableReferenceCollectorPresenter(variableInfo.GetReferences()), displayedText,
                    new ActionCommand(formDialog.Close))
                {
                    Dock = DockStyle.Fill
                };

                formDialog.Controls.Add(view);
                // Ties the view's disposal to the form's Disposed event, which fires when the
                // using block ends.
                formDialog.Disposed += (a, b) => view.Dispose();
                return formDialog.ShowDialog(owner);
            }
        }
    }
}
