/*
 * Thrown by DomainEventRegistrationRemover.Union when the remover passed in already has a
 * successor, because it was itself passed to an earlier Union call.
 */
using System;

namespace DomainTemplates
{
    public class DomainEventRegistrationRemoverHasAlreadyBeenMergedException : Exception
    {
        public DomainEventRegistrationRemoverHasAlreadyBeenMergedException()
        {
        }

        public DomainEventRegistrationRemoverHasAlreadyBeenMergedException(string message) : base(message)
        {
        }

        public DomainEventRegistrationRemoverHasAlreadyBeenMergedException(string message, Exception inner) :
            base(message, inner)
        {
        }
    }
}
