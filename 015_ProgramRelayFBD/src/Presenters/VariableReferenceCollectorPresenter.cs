using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Модель списка ссылок на переменную: текст над списком, сами ссылки и сброс выбранных из них.
    /// </summary>
    public sealed class VariableReferenceCollectorPresenter
    {
        private readonly List<BaseReferenceToVariableDescriptor> _references;
        private readonly ICommand _closeCommand;

        public VariableReferenceCollectorPresenter(IEnumerable<BaseReferenceToVariableDescriptor> references, string displayedText, ICommand closeCommand)
        {
            _references = references?.ToList() ?? throw new ArgumentNullException(nameof(references));
            DisplayedText = displayedText;
            _closeCommand = closeCommand ?? throw new ArgumentNullException(nameof(closeCommand));
        }

        public string DisplayedText { get; }

        public IReadOnlyList<BaseReferenceToVariableDescriptor> References => _references;

        /// <summary>
        /// Каждая выбранная ссылка сбрасывает себя у своего объекта и уходит из списка.
        /// </summary>
        public void RemoveReferences(IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            foreach (var reference in references.ToList())
            {
                reference.ClearReference();
                _references.Remove(reference);
            }
        }

        public void Close() => _closeCommand.Execute();
    }
}
