using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Команды главного окна и его документов: каждая коллекция команд вместе с обработчиком,
    /// который задаёт их состояние. Состояния обновляются, когда приложение простаивает.
    /// </summary>
    public sealed class CommandManager
    {
        private readonly List<KeyValuePair<CommandCollection, Action<CommandCollection>>> _collections =
            new List<KeyValuePair<CommandCollection, Action<CommandCollection>>>();

        public CommandManager()
        {
            Application.Idle += (sender, args) => UpdateCommands();
        }

        public void AddCollection(CommandCollection collection, Action<CommandCollection> updateCommands)
        {
            _collections.Add(new KeyValuePair<CommandCollection, Action<CommandCollection>>(
                collection ?? throw new ArgumentNullException(nameof(collection)),
                updateCommands ?? throw new ArgumentNullException(nameof(updateCommands))));
        }

        public void RemoveCollection(CommandCollection collection)
        {
            _collections.RemoveAll(item => ReferenceEquals(item.Key, collection));
        }

        /// <summary>
        /// Регистрирует команды одной коллекцией с обработчиком их состояния.
        /// </summary>
        public void RegisterCommands(IEnumerable<NCommand> commands, Action<CommandCollection> updateCommands)
        {
            var collection = new CommandCollection(false);
            collection.AddRange(commands);
            AddCollection(collection, updateCommands);
        }

        /// <summary>
        /// Убирает коллекции, в которых есть хотя бы одна из команд.
        /// </summary>
        public void DeregisterCommands(IEnumerable<NCommand> commands)
        {
            var removed = commands.ToList();
            _collections.RemoveAll(item => removed.Any(item.Key.Contains));
        }

        /// <summary>
        /// Вызывает обработчики всех коллекций; обработчик может убрать коллекцию во время обхода.
        /// </summary>
        public void UpdateCommands()
        {
            foreach (var item in _collections.ToList())
            {
                item.Value(item.Key);
            }
        }
    }
}
