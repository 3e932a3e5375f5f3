/*
 * A maximum-length query and the truncation of a name string.
 */
namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface ITruncateNameToMaxLengthService
{
    int GetMaxLength();
    string Truncate(string name);
}
