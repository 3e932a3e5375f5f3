/*
 * Lists the references of a variable under the presenter's text, each shown by its path, with an
 * OK button that asks the presenter to close. With allowEdit, items can be checked, and a Remove
 * button passes the checked references to the presenter and rebuilds the list from its References.
 * Without allowEdit, check marks are blocked.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Список ссылок на переменную под поясняющим текстом. В режиме правки ссылки отмечаются и
    /// удаляются кнопкой.
    /// </summary>
    internal sealed class VariableReferenceCollectorView : UserControl
    {
        private readonly VariableReferenceCollectorPresenter _presenter;
        private readonly CheckedListBox _referencesList;

        public VariableReferenceCollectorView(VariableReferenceCollectorPresenter presenter, bool allowEdit)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            var textLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 40, Text = _presenter.DisplayedText };
            _referencesList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = allowEdit, IntegralHeight = false, FormattingEnabled = true };
            // The cast expects BaseReferenceToVariableDescriptor items, which is what
            // FillReferences puts in from the presenter.
            _referencesList.Format += (_, args) => args.Value = ((BaseReferenceToVariableDescriptor)args.ListItem).GetPath();
            // In the read-only mode nothing can be checked.
            _referencesList.ItemCheck += (_, args) => { if (!allowEdit) args.NewValue = args.CurrentValue; };

            // Right-to-left flow puts the first added OK button at the right edge and Remove to
            // its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var closeButton = new Button { Text = Resources.Ok, AutoSize = true };
            closeButton.Click += (_, _) => _presenter.Close();
            buttons.Controls.Add(closeButton);
            if (allowEdit)
            {
                var removeButton = new Button { Text = Resources.Remove, AutoSize = true };
                removeButton.Click += (_, _) =>
                {
                    _presenter.RemoveReferences(_referencesList.CheckedItems.Cast<BaseReferenceToVariableDescriptor>());
                    // Refilling drops the removed items and clears every check mark.
                    FillReferences();
                };
                buttons.Controls.Add(removeButton);
            }

            Controls.Add(_referencesList);
            Controls.Add(textLabel);
            Controls.Add(buttons);
            Height = 300;
            FillReferences();
        }

        private void FillReferences()
        {
            _referencesList.Items.Clear();
            _referencesList.Items.AddRange(_presenter.References.Cast<object>().ToArray());
        }
    }
}
