/*
 * Kinds of linker change action; Remove is the sole member.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;

public enum LinkerChangeAction
{
    Remove,
}
