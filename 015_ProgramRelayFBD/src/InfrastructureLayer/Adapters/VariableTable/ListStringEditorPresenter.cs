/*
 * Backs the drop-down grid that edits numbered strings. It wraps the incoming (key, value) pairs
 * as item view-models in a binding list and supplies the grid's two columns. It appends rows and
 * reports when a deletion must be refused. Item view-models get this presenter as their service
 * provider and ask it for the code-page validation service. After any deletion the numbers are
 * rewritten to match row positions.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using ApplicationLayer.Services;
    using Properties;

    internal sealed class ListStringEditorPresenter : IServiceProvider
    {
        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        public ListStringEditorPresenter(IEnumerable<(ushort Key, string Value)> sourceList, IValidateTextByCodePageService validateTextByCodePage)
        {
            // Keys become decimal strings, and each item keeps a reference to this presenter for
            // its validation services.
            SourceList = new BindingList<ListStringItemViewModel>(
                sourceList
                    .Select(pair => new ListStringItemViewModel(pair.Key.ToString(), pair.Value, this))
                    .ToList());
            _validateTextByCodePage = validateTextByCodePage;

            // Only deletions renumber. Added rows take Count as their number, so with rows 0, 1,
            // 2, deleting row 1 leaves rows numbered 0 and 1.
            SourceList.ListChanged += (_, args) =>
            {
                if (args.ListChangedType != ListChangedType.ItemDeleted)
                {
                    return;
                }

                RecalculateNumbers();
            };
        }

        public BindingList<ListStringItemViewModel> SourceList { get; }

        /// <summary>
        /// The columns are typed as object here, and the view casts them to DataGridViewColumn.
        /// Number is read-only, so only Value is edited by hand.
        /// </summary>
        public IEnumerable<object> GetColumns()
        {
            var propertyName = nameof(ListStringItemViewModel.Number);
            yield return new DataGridViewTextBoxColumn
            {
                DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleCenter },
                DataPropertyName = propertyName,
                Name = Resources.ValueString,
                ReadOnly = true
            };

            propertyName = nameof(ListStringItemViewModel.Value);
            yield return new DataGridViewTextBoxColumn
            {
                DefaultCellStyle = { Alignment = DataGridViewContentAlignment.MiddleLeft },
                DataPropertyName = propertyName,
                Name = Resources.DefaultMappingParameterEnumValue
            };
        }

        public void AddNewItem()
        {
            // The limit check reads the last row's number, with "0" for an empty list, and adds
            // nothing once it reaches 65535. The new number is Count, which equals last plus one
            // while numbering runs from 0: with rows 0 to 2 the new row gets "3".
            var number = ushort.Parse(SourceList.LastOrDefault()?.Number ?? "0");
            if (number >= ushort.MaxValue)
            {
                return;
            }

            SourceList.Add(new ListStringItemViewModel(SourceList.Count.ToString(), null, this));
        }

        /// <summary>
        /// Ordinal match against "Value". The view uses it so that only Value cells count toward
        /// the new-row behaviour.
        /// </summary>
        public bool IsPropertyValue(string propertyName)
        {
            return string.Equals(nameof(ListStringItemViewModel.Value), propertyName, StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Counts all rows, not the one being deleted. When just one row has a non-blank value the
        /// view cancels the deletion.
        /// </summary>
        public bool IsLastRow()
        {
            return SourceList.Count(lsivm => !string.IsNullOrWhiteSpace(lsivm.Value)) == 1;
        }

        /// <summary>
        /// Matches the validation interface or any type it can be assigned to. Every other request
        /// throws NotSupportedException.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType.IsAssignableFrom(typeof(IValidateTextByCodePageService)))
            {
                return _validateTextByCodePage;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Goes around the Number setter, so renumbering runs no validation and raises no change
        /// notification.
        /// </summary>
        private void RecalculateNumbers()
        {
            for (ushort i = 0; i < SourceList.Count; i++)
            {
                SourceList[i].UpdateNumberWithoutValidation(i.ToString());
            }
        }
    }
}
