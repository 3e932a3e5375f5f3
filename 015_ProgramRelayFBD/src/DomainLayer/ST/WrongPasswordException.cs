/*
 * Exception type with default and message constructors, adding no members.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public class WrongPasswordException : Exception
    {
        public WrongPasswordException()
        {
        }

        public WrongPasswordException(string message) : base(message)
        {
        }
    }
}
