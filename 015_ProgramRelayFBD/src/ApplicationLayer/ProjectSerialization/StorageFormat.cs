/*
 * Lists three storage formats; None comes first, so it is the enum's default value.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public enum StorageFormat
    {
        None,

        Json,

        Binary,
    }
}
