/*
 * Stores the four side offsets of a Nevron NPadding as plain integers. From copies them by name,
 * and CreatePadding rebuilds an NPadding from them.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Отступы
    /// </summary>
    public class PaddingStoreModel
    {
        /// <summary>
        /// Отступ слева
        /// </summary>
        public int Left { get; init; }

        /// <summary>
        /// Отступ сверху
        /// </summary>
        public int Top { get; init; }

        /// <summary>
        /// Отступ снизу
        /// </summary>
        public int Bottom { get; init; }

        /// <summary>
        /// Отступ справа
        /// </summary>
        public int Right { get; init; }

        /// <summary>
        /// Each side is copied by its matching property, so the order of the assignments does not
        /// matter.
        /// </summary>
        internal static PaddingStoreModel From(Nevron.UI.NPadding m)
        {
            return new PaddingStoreModel()
            {
                Bottom = m.Bottom,
                Left = m.Left,
                Right = m.Right,
                Top = m.Top
            };
        }

        /// <summary>
        /// Values are passed positionally as Left, Top, Bottom, Right. Reordering these arguments
        /// would assign a stored value to a different constructor parameter.
        /// </summary>
        internal Nevron.UI.NPadding CreatePadding()
        {
            return new Nevron.UI.NPadding(Left, Top, Bottom, Right);
        }
    }
}
