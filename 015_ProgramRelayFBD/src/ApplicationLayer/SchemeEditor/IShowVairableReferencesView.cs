namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	using global::System.Windows.Forms;
	using global::ProgramRelayFBD.Presenters;

	/// <summary>
	/// Shows which blocks use a variable in a form owned by the given window.
	/// </summary>
	public interface IShowVairableReferencesView
	{
		/// <summary>Отображает информацию об используемых блоках в экземпляре класса, наследуемого от <see cref="Form"/>.</summary>
		/// <param name="presenter">Анализатор зависимости соединителей.</param>
		/// <param name="viewTitle">Заголовок представления.</param>
		/// <param name="displayedText">Текст, отображаемый в представлении.</param>
		/// <param name="owner">Задаёт владельца для формы, в которую осуществляется вывод.</param>
		void ShowVairableReferences(VariableReferenceCollectorPresenter presenter, string viewTitle, string displayedText, IWin32Window owner);
	}
}
