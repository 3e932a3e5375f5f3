using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Updater;

/// <summary>
/// Устанавливает обновление программы, которое она нашла на сервере обновлений. Программа запускает
/// его из своей папки (RunUpdateService) с аргументами: идентификатор своего процесса, адрес папки
/// обновления на сервере и имя своей культуры, после чего закрывается.
/// </summary>
internal static class Program
{
	[STAThread]
	private static int Main(string[] args)
	{
		if (args.Length > 2)
		{
			Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(args[2]);
		}

		Application.EnableVisualStyles();
		using UpdateForm form = new(int.Parse(args[0]), args[1], AppDomain.CurrentDomain.BaseDirectory);
		Application.Run(form);
		return form.Succeeded ? 0 : 1;
	}
}
