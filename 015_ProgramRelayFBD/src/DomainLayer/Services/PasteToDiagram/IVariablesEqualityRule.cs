/*
 * A rule that decides whether it applies to a pair of variables and compares the two for equality.
 */
namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;

internal interface IVariablesEqualityRule
{
    bool Equals(BaseVariableInfo x, BaseVariableInfo y);

    bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y);
}
