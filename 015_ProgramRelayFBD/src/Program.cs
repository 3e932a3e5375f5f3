namespace ProgramRelayFBD
{
	using System;
	using System.Windows.Forms;
	using ProgramRelayFBD.DomainLayer;
	using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
	using ProgramRelayFBD.Managers;
	using ProgramRelayFBD.PresentationLayer;

	internal static class Program
	{
		/// <summary>
		/// Главное окно программы.
		/// </summary>
		internal static Form1 MainForm { get; private set; }

		/// <summary>
		/// Команды главного окна и его документов.
		/// </summary>
		internal static CommandManager CommandsManager { get; } = new CommandManager();

		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ConfigApplication.Load(ConfigApplicationFile.Read());

			ConfigApplicationFile.Write(ConfigApplication.Instance);
		}
	}
}
