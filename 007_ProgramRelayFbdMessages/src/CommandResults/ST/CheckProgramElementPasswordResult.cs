/*
 * Returns whether the password check on a program element succeeded, as a single boolean command
 * result.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults.ST
{
    public class CheckProgramElementPasswordResult : CommandResult
    {
        public CheckProgramElementPasswordResult(bool isPasswordCorrect)
        {
            IsPasswordCorrect = isPasswordCorrect;
        }

        public bool IsPasswordCorrect { get; }
    }
}
