namespace Jalmenex.ExternalInterfaces
{
    public interface IProjectModifier
    {
        /// <summary>
        /// Marks the project as changed, so that its unsaved edits are kept track of.
        /// </summary>
        void SetModifiedProject();
    }
}
