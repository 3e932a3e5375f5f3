/*
 * Forwards memory-usage events to the status-panel indicators. It posts the updates to the
 * synchronization context captured when the handler was built, so they run there even when the
 * event is raised on another thread.
 */
#nullable enable

using System.Threading;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal sealed class MemorySizeUsedEventHandler : IDomainEventHandler<MemorySizeUsedChangedEvent>
    {
        private readonly IStatusPanelIndicatorsPresenter _indicatorsPresenter;
        private readonly SynchronizationContext _syncContext;
        internal MemorySizeUsedEventHandler(IStatusPanelIndicatorsPresenter indicatorsPresenter)
        {
            _indicatorsPresenter = indicatorsPresenter;
            // Captured at construction, so the handler must be created where a context is current;
            // otherwise the field is null and Post in Handle throws.
            _syncContext = SynchronizationContext.Current!;
        }

        public void Handle(MemorySizeUsedChangedEvent @event)
        {
            _syncContext.Post(obj =>
            {
                _indicatorsPresenter.UpdateFunctionalBlockCount(@event.FunctionalBlockCount);
                _indicatorsPresenter.UpdateVariableCount(@event.VariableCount);

                // Stack usage is updated only when the event carries a value; the counts and the
                // retain, RAM and ROM sizes are updated on every event.
                if (@event.StackSizeUsed.HasValue)
                {
                    _indicatorsPresenter.UpdateStackValueUsed(@event.StackSizeUsed!.Value);
                }

                _indicatorsPresenter.UpdateRetainValueUsed(@event.RetainSizeUsed);
                _indicatorsPresenter.UpdateRamValueUsed(@event.RamSizeUsed);
                _indicatorsPresenter.UpdateRomValueUsed(@event.RomSizeUsed);
            }, null);
        }
    }
}
