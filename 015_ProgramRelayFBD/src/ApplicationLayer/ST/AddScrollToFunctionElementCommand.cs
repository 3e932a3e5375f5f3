/*
 * Decorates a function element build service, forwarding both Build and
 * AnalyzeWithoutStackChanging unchanged. When the inner call throws a compiler error, the same
 * exception type is rethrown as a warning. Its message is filled in with a reference to a
 * ScrollToElementCommand for the failing element, and that command is attached so the error can
 * link back to the scheme.
 */
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using Nevron.Dom;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public sealed class AddScrollToFunctionElementCommand : IBuildFunctionElementService
    {
        private readonly IBuildFunctionElementService _analizeFunctionElementService;

        public AddScrollToFunctionElementCommand(IBuildFunctionElementService analizeFunctionElementService)
        {
            _analizeFunctionElementService = analizeFunctionElementService;
        }

        public void Build(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepository)
        {
            try
            {
                _analizeFunctionElementService.Build(element, program, compiledFunctionRepository);
            }
            catch (ComponentWasRemovedFromLibraryException ex)
            {
                // Caught ahead of CompilerException, which it derives from, because the general
                // handler would otherwise catch it and the rethrown exception would lose its
                // specific type.
                var (message, nodes, command) = CreateArguments(ex);
                throw new ComponentWasRemovedFromLibraryException(message, nodes, ClassError.Warning, command);
            }
            catch (CompilerException ex)
            {
                var (message, nodes, command) = CreateArguments(ex);
                throw new CompilerException(message, nodes, ClassError.Warning, command);
            }
        }

        public void AnalyzeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            try
            {
                // Same wrapping as Build, applied to the analysis path that leaves the stack
                // unchanged.
                _analizeFunctionElementService.AnalyzeWithoutStackChanging(element, program, compiledFunctionRepo);
            }
            catch (ComponentWasRemovedFromLibraryException ex)
            {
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
            // Single requires exactly one Element in the exception's nodes. Zero or more than one
            // throws InvalidOperationException and hides the compiler error.
            var element = exception.Nodes.OfType<Element>().Single();
            var command = new ScrollToElementCommand(element);
            // The original message is a format string. For a message such as "see {0}: {1}", {0}
            // receives the command's hash code and {1} the element's string form, and a message
            // without placeholders passes through unchanged.
            return (string.Format(exception.Message, command.GetHashCode(), element), exception.Nodes, command);
        }
    }
}
