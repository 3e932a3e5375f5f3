/*
 * Carries two collections of user source documents, one for functions and one for function blocks.
 * Unlike InitializeProgramCommand, it stores the collections as given, without copying them.
 */
using CommandProcessor;
using System.Collections.Generic;

namespace STContext.Messages.Commands
{
    public class AddUnitsCommand : Command
    {
        public IReadOnlyCollection<UserSourceDocument> Functions { get; }

        public IReadOnlyCollection<UserSourceDocument> FunctionBlocks { get; }

        public AddUnitsCommand(IReadOnlyCollection<UserSourceDocument> functions, IReadOnlyCollection<UserSourceDocument> functionBlocks)
        {
            this.Functions = functions;
            this.FunctionBlocks = functionBlocks;
        }
    }
}
