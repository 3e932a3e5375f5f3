/*
 * Wraps another function block build service and passes Build straight through. Compiler errors
 * become warnings that carry a command to scroll to the offending element, each rethrown as a new
 * exception of the same type with the same nodes.
 */
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class AddScrollToFunctionBlockCommand : IBuildFunctionBlockElementService
    {
        private readonly IBuildFunctionBlockElementService _analyzeFunctionBlockElementService;

        public AddScrollToFunctionBlockCommand(IBuildFunctionBlockElementService analyzeFunctionBlockElementService)
        {
            _analyzeFunctionBlockElementService = analyzeFunctionBlockElementService;
        }

        public void Build(StFunctionBlockElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledProgramNetworkRepo)
        {
            try
            {
                _analyzeFunctionBlockElementService.Build(element, program, compiledProgramNetworkRepo);
            }
            catch (ComponentWasRemovedFromLibraryException ex)
            {
                // This handler must stay before the CompilerException one. The exception is
                // accepted by CreateArguments as a CompilerException, so it derives from it, and
                // the general handler would otherwise drop its specific type.
                var (message, nodes, command) = CreateArguments(ex);
                throw new ComponentWasRemovedFromLibraryException(message, nodes, ClassError.Warning, command);
            }
            catch (CompilerException ex)
            {
                var (message, nodes, command) = CreateArguments(ex);
                throw new CompilerException(message, nodes, ClassError.Warning, command);
            }
        }

        private static (string, IReadOnlyList<INNode>, HyperLinkCommand) CreateArguments(CompilerException exception)
        {
            // Single needs exactly one Element among the nodes. None or several throws
            // InvalidOperationException instead of the compiler error.
            var element = exception.Nodes.OfType<Element>().Single();
            var command = new ScrollToElementCommand(element);
            // The message acts as a format string, with {0} set to the command's hash code and {1}
            // to the element.
            return (string.Format(exception.Message, command.GetHashCode(), element), exception.Nodes, command);
        }
    }
}
