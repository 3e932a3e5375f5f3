using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	/// Сохранение проекта и команды, которые выполняются после его открытия.
	/// </summary>
	public interface ISerializationPresenter
	{
		/// <summary>
		/// При saveAs путь проекта спрашивается у пользователя.
		/// </summary>
		Task SaveProject(DrawingDocument project, bool saveAs = false);

		/// <summary>
		/// Путь, выбранный пользователем; отказ от выбора выбрасывает OperationCanceledException.
		/// </summary>
		string ShowSaveFileDialog(string title, string filter);

		void AddDeserializationCommand(ICommand command);

		void ExecuteDeserializeCommands();
	}
}
