/*
 * Describes a library entry: a read-only group name, plus a descriptor and an FB type that can
 * both be set.
 */
using Nevron.Dom;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    public interface ILibraryElement
    {
        string GroupName
        {
            get;
        }

        string Descriptor
        {
            get;
            set;
        }

        FB TypeFB
        {
            get;
            set;
        }
    }
}
