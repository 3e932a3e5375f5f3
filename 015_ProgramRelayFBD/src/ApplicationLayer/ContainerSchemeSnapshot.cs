#region Usings


#endregion

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Снимок состояния схемы контейнера.
    /// </summary>
    public sealed class ContainerSchemeSnapshot
    {
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ContainerSchemeSnapshot"/>.
        /// </summary>
        /// <param name="duplicateViewWidth"> Ширина документа для дублирующего представления. </param>
        /// <param name="canShowDuplcateView"> Признак, указывающий, может ли показываться дублирующее представление. </param>
        public ContainerSchemeSnapshot(int duplicateViewWidth, bool canShowDuplcateView)
        {
            // Plain value holder; the width is not checked here, so zero or negative values are
            // kept as given.
            DuplicateViewWidth = duplicateViewWidth;
            CanShowDuplcateView = canShowDuplcateView;
        }

        #endregion

        #region Public Properties

        /// <summary> Ширина документа для дублирующего представления. </summary>
        public int DuplicateViewWidth { get; }

        /// <summary> Признак, указывающий, может ли показываться дублирующее представление. </summary>
        public bool CanShowDuplcateView { get; }

        #endregion
    }
}
