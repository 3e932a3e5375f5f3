/*
 * Rewrites the ST source of function blocks when a function they call is renamed. The event lists
 * the modification labels of the affected blocks. Each block is loaded from the repository, and
 * the old function name is replaced by the new one in its source code. A block is stored again
 * only when its source actually changed.
 */
using Jalmenex.General;
using Ninject;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.ST.Events;
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ST.Importing
{
    internal class InvokedFromBlockFunctionRenamedEventHandler : IDomainEventHandler<InvokedFromBlockFunctionRenamed>
    {
        private readonly IFunctionBlockRepository _functionBlockRepo;
        private readonly IChangeSourceCodeService _changeSourceCodeService;

        public InvokedFromBlockFunctionRenamedEventHandler(
            IFunctionBlockRepository functionBlockRepo,
            IChangeSourceCodeService changeSourceCodeService)
        {
            _functionBlockRepo = functionBlockRepo;
            _changeSourceCodeService = changeSourceCodeService;
        }

        /// <summary>
        /// Обрабатывает событие.
        /// </summary>
        public void Handle(InvokedFromBlockFunctionRenamed ev)
        {
            // An event with no affected blocks is treated as invalid rather than ignored.
            if (ev.FunctionBlockModificationLabels.Count == 0)
            {
                throw new InvalidOperationException();
            }

            // The lookup is lazy, so each block is loaded only as the loop reaches it. A missing
            // label throws at that point, after earlier blocks may already have been stored.
            var functionBlocks = ev.FunctionBlockModificationLabels
                .Select(item => _functionBlockRepo.LoadByModificationLabel(item) ??
                    throw new InvalidOperationException());

            foreach (var functionBlock in functionBlocks)
            {
                var newSourceCode = _changeSourceCodeService.ChangeFunctionName(
                    functionBlock.SourceCode,
                    ev.OldName,
                    ev.NewName);

                // ChangeSourceCode returning false means the source did not change, so an
                // unnecessary store is skipped.
                if (functionBlock.ChangeSourceCode(newSourceCode))
                {
                    _functionBlockRepo.Store(functionBlock);
                }
            }
        }
    }
}
