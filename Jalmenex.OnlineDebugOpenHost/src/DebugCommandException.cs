/*
 * Carries the status byte that CommandResponceParser found in an answer and turns it into a
 * Russian message for the user. The retrying Send of DebugCommand reads CommandStatus and repeats
 * only on NotReady.
 */
using System;
using Jalmenex.OnlineDebugOpenHost.Commands;

namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// The relay answered a debug command with a status other than success.
    /// </summary>
    public class DebugCommandException : Exception
    {
        public DebugCommandException(DebugCommandStatus commandStatus) : base(GetMessage(commandStatus))
        {
            CommandStatus = commandStatus;
        }

        /// <summary>
        /// Callers tell the statuses apart by this value; the message is only for display.
        /// </summary>
        public DebugCommandStatus CommandStatus { get; }

        private static string GetMessage(DebugCommandStatus commandStatus)
        {
            switch (commandStatus)
            {
                case DebugCommandStatus.NotReady:
                    return "Данные отладки в приборе еще не готовы.";
                case DebugCommandStatus.Blocked:
                    return "Выполнение программы в приборе остановлено.";
                case DebugCommandStatus.BackupRAMError:
                    return "Прибор был перезапущен.";
                case DebugCommandStatus.ProgramIsChanged:
                    return "Программа в приборе была изменена.";
                case DebugCommandStatus.HashIsNotCorrect:
                    return "В приборе нет программы.";
                default:
                    // Reached by Success and by any byte outside the named values, since the
                    // parser casts the raw byte without checking it.
                    return $"Прибор отклонил команду отладки, код {(byte)commandStatus}.";
            }
        }
    }
}
