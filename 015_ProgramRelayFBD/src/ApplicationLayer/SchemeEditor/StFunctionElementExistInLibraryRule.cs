/*
 * A scheme validation rule. For an StFunctionElement whose FunctionUId is not in the function
 * repository, it throws a CompilerException tied to that element and carrying a
 * ScrollToElementCommand. Every other element passes with no action, and the optional next rule is
 * handed to BaseRule.
 */
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

internal sealed class StFunctionElementExistInLibraryRule : BaseRule
{
    private readonly IFunctionRepository _stCodeElementRepository;

    public StFunctionElementExistInLibraryRule(IFunctionRepository stCodeElementRepository, BaseRule? nextRule = null) : base(nextRule)
    {
        _stCodeElementRepository = stCodeElementRepository;
    }

    internal override void ExecuteRule(Element element)
    {
        if (element is not StFunctionElement stCodeElement)
        {
            return;
        }
        if (!_stCodeElementRepository.Contains(stCodeElement.FunctionUId))
        {
            var scrollCommand = new ScrollToElementCommand(stCodeElement);
            // The scroll command's hash code and the element title fill the message format, and
            // the same command object travels with the exception.
            throw new CompilerException(
                string.Format(Resources.StFunctionElementNotExist, scrollCommand.GetHashCode(), stCodeElement.Title),
                new INNode[] { stCodeElement },
                Jalmenex.Compiling.ClassError.Default,
                scrollCommand);
        }
    }
}
