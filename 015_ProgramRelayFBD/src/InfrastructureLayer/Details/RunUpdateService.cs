/*
 * After the user confirms, starts Updater.exe from the application folder with elevation, passing
 * this process's id, the update address and the current culture.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class RunUpdateService : IRunUpdateService
{
    private const string UpdateFileName = "Updater.exe";

    public bool Run(string address, IWindow mainForm)
    {
        var fileName = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, UpdateFileName);
        var currentProcessId = Process.GetCurrentProcess().Id.ToString();
        var safeAddress = address?.Replace("\"", string.Empty).TrimEnd('\\');
        var arguments = currentProcessId + " \"" + safeAddress + "\" " + Thread.CurrentThread.CurrentCulture.Name;
        var result = MessageBoxEx.Show(Properties.Resources.String408, Brand.Current.AppTitle, MessageBoxButtons.YesNo,
            JalmenexSystemImages.Information, owner: mainForm.Window);
        // Answering No starts nothing and returns false.
        if (result == DialogResult.No)
        {
            return false;
        }
        // The "runas" verb asks for elevation and works only with UseShellExecute.
        var startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = true, Verb = "runas" };
        // Disposing the Process object releases only its handle; the updater keeps running.
        using var proc = Process.Start(startInfo);
        return true;
    }
}
