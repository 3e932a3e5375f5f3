/*
 * Clears every variable reference descriptor passed in at construction when the remove action is
 * clicked.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public class RemoveVariableReferencesPresenter
    {
        private readonly IEnumerable<BaseReferenceToVariableDescriptor> _references;

        public RemoveVariableReferencesPresenter(IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            // The sequence is kept as passed, so a lazy query is enumerated afresh on each click.
            _references = references;
        }

        public void HandleRemoveClick()
        {
            foreach (var reference in _references)
            {
                reference.ClearReference();
            }
        }
    }
}
