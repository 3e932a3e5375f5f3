using System;
using System.Threading.Tasks;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет асинхронное событие возникающее когда задача сохранения искажений, порожденных переносимых по дереву проекта <see cref="IDomainModel"/>, была выполнена
    /// </summary>
    internal class TargetPlatformChangeCommitCreatedAsyncEvent : DomainEventAsync
    {
        /// <summary>
        /// The commit is stored as a delegate and does not run when the event is created. A
        /// subscriber decides when to await it, or whether to run it at all.
        /// </summary>
        public TargetPlatformChangeCommitCreatedAsyncEvent(Func<Task> commit)
        {
            Commit = commit;
        }

        /// <summary>
        /// Представляет команду, фиксирующую искажения
        /// </summary>
        public Func<Task> Commit { get; }
    }
}
