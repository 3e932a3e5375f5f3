/*
 * Holds a list of commands that CommandManager pairs with one state handler. A read-only
 * collection refuses AddRange, while Contains and enumeration work on whatever was added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Команды, состояние которых обновляет один обработчик менеджера команд.
    /// </summary>
    public sealed class CommandCollection : IEnumerable<NCommand>
    {
        private readonly List<NCommand> _commands = new List<NCommand>();

        public CommandCollection(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; }

        public void AddRange(IEnumerable<NCommand> commands)
        {
            // CommandManager.RegisterCommands builds its collections writable, so this throws only
            // for collections created read-only.
            if (IsReadOnly)
            {
                throw new NotSupportedException();
            }
            _commands.AddRange(commands);
        }

        /// <summary>
        /// DeregisterCommands calls this to find the collections to drop.
        /// </summary>
        public bool Contains(NCommand command) => _commands.Contains(command);

        public IEnumerator<NCommand> GetEnumerator() => _commands.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
