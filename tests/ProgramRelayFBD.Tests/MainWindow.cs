using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ninject;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Runs a job in the main window that the kernel makes as Program.Main does. The program holds
    /// one main window a process: Mono's WinForms posts every window's continuations to the thread
    /// of the first, and the windows leave their domain events registered. Each job therefore runs
    /// in an application domain of its own, on an STA thread; the jobs given must capture nothing.
    /// </summary>
    internal sealed class MainWindow : MarshalByRefObject
    {
        /// <summary>
        /// The texts of the modal dialogs that the program showed during the job and that the job
        /// left to be answered (No where asked, else OK).
        /// </summary>
        public static List<string> Messages { get; } = new List<string>();

        public static void Run(Func<IKernel, Form1, Task> job, Action<IKernel> rebind = null, Func<Form, bool> onDialog = null)
        {
            var domain = AppDomain.CreateDomain(job.Method.Name, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var window = (MainWindow)domain.CreateInstanceAndUnwrap(typeof(MainWindow).Assembly.FullName, typeof(MainWindow).FullName);
                var failure = window.RunHere(job, rebind, onDialog);
                Assert.True(failure == null, failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Makes a new project for the device that ships with the program, as File → New does.
        /// </summary>
        public static async Task<DrawingDocument> NewProjectAsync(IKernel kernel, Form1 form, string dev = "pr200.24.5")
        {
            Assert.True(await form.CreateNewProjectAsync(kernel.Get<IDeviceTargetRepository>().GetByDevValue(dev).GetDeviceDescription()));
            return form.GetProjectDocument();
        }

        public static IEnumerable<Control> Controls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(item => new[] { item }.Concat(Controls(item)));
        }

        private string RunHere(Func<IKernel, Form1, Task> job, Action<IKernel> rebind, Func<Form, bool> onDialog)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using var kernel = new StandardKernel(new MainInjectModule(new[] { "-hide" }));
                    rebind?.Invoke(kernel);
                    var form = kernel.Get<Form1>();
                    using var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (_, _) =>
                    {
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(item => item != form && item.Modal).ToList())
                        {
                            if (onDialog?.Invoke(dialog) == true)
                                continue;
                            Messages.Add(string.Join(" ", Controls(dialog).OfType<Label>().Select(item => item.Text)));
                            var answers = Controls(dialog).OfType<Button>().Select(item => item.DialogResult).ToList();
                            dialog.DialogResult = answers.Contains(DialogResult.No) ? DialogResult.No : DialogResult.OK;
                        }
                    };
                    form.Shown += async (_, _) =>
                    {
                        timer.Start();
                        try
                        {
                            await job(kernel, form);
                        }
                        catch (Exception exception)
                        {
                            failure = exception;
                        }
                        finally
                        {
                            form.Close();
                        }
                    };
                    Application.Run(form);
                }
                catch (Exception exception)
                {
                    failure ??= exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            if (!thread.Join(TimeSpan.FromMinutes(3)))
                return "the main window did not close";
            return failure?.ToString();
        }
    }
}
