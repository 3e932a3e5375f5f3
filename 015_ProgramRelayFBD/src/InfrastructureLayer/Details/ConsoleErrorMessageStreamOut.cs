/*
 * Sends error text to the console's standard error stream and information text to standard output,
 * writing each message as given without adding a trailing newline.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class ConsoleErrorMessageStreamOut : IMessageAdapter, IMessageStreamOut
    {
        /// <summary>
        /// IsPrompt has no setter or initializer, so it always reads false.
        /// </summary>
        public bool IsPrompt { get; }

        public void WriteMessage(string message)
        {
            Console.Error.Write(message);
        }

        public void WriteMessage(Exception exception, string message = null)
        {
            // A non-null message, even an empty one, is written with a newline before the
            // exception text; with null, only exception.ToString() is written.
            var errorMessageBuilder = message != null
                ? $"{(message + Environment.NewLine)}{exception}"
                : exception.ToString();
            
            Console.Error.Write(errorMessageBuilder);
        }

        public void WriteInformationMessage(string message)
        {
            Console.Write(message);
        }
    }
}
