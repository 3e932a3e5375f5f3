/*
 * String constants used as analytics event categories; nameof makes each value equal its own
 * identifier, so FunctionDownload holds "FunctionDownload".
 */
namespace ProgramRelayFBD.ApplicationLayer.Analytics
{
    public static class AnalitycsCategories
    {
        public const string MacroDownload = nameof(MacroDownload);
        public const string FunctionDownload = nameof(FunctionDownload);
        public const string FunctionBlockDownload = nameof(FunctionBlockDownload);
    }
}
