/*
 * Composes plug-ins with MEF over the assemblies in the test's base folder. The host is exported,
 * the modules are imported with their metadata, and one is picked by name. The chosen module's
 * node content is then shown in a real form. Show installs a WindowsFormsSynchronizationContext,
 * so continuations posted from this thread return to the message loop that WaitUntil runs, and
 * Dispose restores the previous context. The assembly attribute turns off parallel tests, since
 * the forms and the thread's context are shared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PasswordModule.Tests
{
    /// <summary>
    /// A plug-in composed by MEF the way the program's device settings do it (the host object exported
    /// under its interface, the modules imported with their metadata and picked by name), its tree
    /// node's content shown in a form.
    /// </summary>
    public sealed class PluginScreen : IDisposable
    {
        /// <summary>
        /// How long WaitUntil waits before failing the test.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;

        /// <summary>
        /// Filled by ComposeParts. Each module is created only when its Value is read, so only the
        /// picked one is built.
        /// </summary>
        [ImportMany] private IEnumerable<Lazy<IModule, IExportMetadata>> _modules;

        private PluginScreen()
        {
        }

        public static PluginScreen Show<THost>(THost host, string moduleName) where THost : IModuleHost
        {
            var screen = new PluginScreen();
            var catalog = new AggregateCatalog(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue(host);
                container.ComposeParts(screen);

                // Single throws if no module, or more than one, has this name, which is compared
                // without regard to case.
                var module = screen._modules.Single(item =>
                    string.Equals(item.Metadata.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase)).Value;
                var model = ((IModelFactory)module).CreateModel(-1);
                screen.Node = (TreeNodeEx)model.CreateNodeContainer(host).GetTreeNode();
            }

            // Set before the form is created, so work the module posts from here goes to the
            // form's message loop.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            screen.Form = new Form { Size = new Size(640, 480) };
            var content = screen.Node.ParamsContainer.Content;
            content.Dock = DockStyle.Fill;
            screen.Form.Controls.Add(content);
            screen.Form.Show();
            // One pass of DoEvents lets the form handle its first messages before the test looks
            // for controls.
            Application.DoEvents();
            return screen;
        }

        public TreeNodeEx Node { get; private set; }

        public Form Form { get; private set; }

        public bool Has(string controlName) => Form.Controls.Find(controlName, true).Length > 0;

        /// <summary>
        /// Searches all nested controls; Single throws if none, or more than one, has the name.
        /// </summary>
        public T Find<T>(string controlName) where T : Control => (T)Form.Controls.Find(controlName, true).Single();

        public void Click(string buttonName) => Find<Button>(buttonName).PerformClick();

        /// <summary>
        /// Runs the form's messages until the condition holds.
        /// </summary>
        public void WaitUntil(Func<bool> condition)
        {
            // Fails the test once ten seconds pass. Between checks it pumps messages, so clicks
            // and posted continuations run on this thread.
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "The screen did not reach the awaited state.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // The node's content is disposed before the form that holds it, and the thread's
            // previous context is restored last.
            Node.ParamsContainer.Dispose();
            Form.Dispose();
            SynchronizationContext.SetSynchronizationContext(_previousContext);
        }
    }
}
