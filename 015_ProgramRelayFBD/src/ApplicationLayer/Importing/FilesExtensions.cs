/*
 * Holds three extension strings as const fields, whose values are compiled into every caller, so
 * changing one requires rebuilding the callers.
 */
namespace ProgramRelayFBD.ApplicationLayer.Importing;

public static class FilesExtensions
{
    public const string Macro = ".tple";
    public const string FunctionSt = ".fst";
    public const string FunctionBlockSt = ".fbst";
}
