using System;

namespace Jalmenex.General.UnitOfWork
{
    /// <summary>
    /// A series of changes that is kept or undone as a whole; each change registers how it is
    /// undone.
    /// </summary>
    public interface ISession
    {
        void RegisterRollbackAction(Action rollbackAction);
    }
}
