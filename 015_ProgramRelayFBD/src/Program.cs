namespace ProgramRelayFBD
{
	using System;
	using System.Windows.Forms;
	using Ninject;
	using ProgramRelayFBD.Analytics;
	using ProgramRelayFBD.DomainLayer;
	using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;
	using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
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

		/// <summary>
		/// Reads the settings, makes the main window through the composition root and runs it; the
		/// settings are written when the window has closed.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ConfigApplication.Load(ConfigApplicationFile.Read());
			AnalyticsFacade.Initialize(new CombinedAnalyticsDecorator(new IAnalytics[] { new GoogleAnalytics(), new YandexAnalytics() }));

			using (var kernel = new StandardKernel(new MainInjectModule(args)))
			{
				MainForm = kernel.Get<Form1>();
				Application.Run(MainForm);
			}

			ConfigApplicationFile.Write(ConfigApplication.Instance);
		}
	}
}
