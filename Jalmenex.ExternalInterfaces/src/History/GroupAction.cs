using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;

namespace Jalmenex.ExternalInterfaces.History
{
    /// <summary>
    /// Changes made as one step: done in their order and undone in the reverse order, with the
    /// views of the document refreshed once.
    /// </summary>
    public class GroupAction : IHistoryCommand
    {
        private readonly NDocument _document;

        public GroupAction(string name, NDocument document)
        {
            Name = name;
            _document = document;
        }

        public string Name { get; }

        public List<IHistoryCommand> Commands { get; } = new List<IHistoryCommand>();

        /// <summary>
        /// Stops at the first change that fails.
        /// </summary>
        public bool Execute()
        {
            return Run(Commands, command => command.Execute());
        }

        public bool UnExecute()
        {
            return Run(Enumerable.Reverse(Commands), command => command.UnExecute());
        }

        private bool Run(IEnumerable<IHistoryCommand> commands, System.Func<IHistoryCommand, bool> run)
        {
            _document?.BeginUpdate();
            try
            {
                return commands.All(run);
            }
            finally
            {
                _document?.EndUpdate();
            }
        }
    }
}
