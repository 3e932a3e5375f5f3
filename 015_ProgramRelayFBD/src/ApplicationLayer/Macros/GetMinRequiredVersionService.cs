/*
 * Returns the minimum program version a macro needs. It returns "3.0" when the macro satisfies
 * either of two macro specifications, and "2.0" otherwise.
 */
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.Specifications;
using ProgramRelayFBD.Macroes;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.Macros;

public sealed class GetMinRequiredVersionService
{
    private readonly DomainTemplates.ISpecification<Macro> _arraysInMacroSpecification;
    private const string RequiredVersionForArraySupport = "3.0";
    private const string DefaultVersion = "2.0";

    public GetMinRequiredVersionService()
    {
        // Because the two specifications are joined with OR, matching either one is enough to
        // raise the version.
        _arraysInMacroSpecification = new OrSpecification<Macro>(
            new MacroWithArrayInInputOutputSpecification(),
            new MacroWithArrayVariablesSpecification());
    }

    /// <summary>
    /// Получение минимальной требуемой версии программы
    /// </summary>
    /// <param name="macro">схема макроса</param>
    public string GetVersion(Macro macro)
    {
        if(!_arraysInMacroSpecification.IsSatisfied(macro))
        {
            return DefaultVersion;
        }

        return RequiredVersionForArraySupport;
    }
}
