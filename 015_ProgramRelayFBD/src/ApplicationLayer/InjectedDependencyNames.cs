/*
 * Two constant name strings for injected contexts, shared wherever they are referenced.
 */
namespace ProgramRelayFBD.ApplicationLayer;

public class InjectedDependencyNames
{
    public const string StContextName = "StContext";
    public const string LogicContextName = "LogicContext";
}
