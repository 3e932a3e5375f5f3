using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Ninject;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.PresentationLayer;
using RelayStandIn;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    /// <summary>
    /// Online debugging from the main window against the relay stand-in on 127.0.0.1.
    /// </summary>
    public class OnlineJobsTests
    {
        /// <summary>
        /// Input I1 wired to output Q1, the relay holding that program: online debugging starts
        /// through its start window, the scheme shows the value that the relay reports and then the
        /// one it changes to; a relay that falls silent is reported and debugging ends, leaving the
        /// project as saved.
        /// </summary>
        [Fact]
        public void OnlineDebuggingShowsTheValuesTheRelayReportsAndReportsASilentRelay()
        {
            using var relay = new ModbusTcpRelay(0, "PR200-24.2", "2.1.7", "42");
            relay.Start();
            var notAnswered = false;
            MainWindow.Run(async (kernel, form) =>
            {
                var (document, view, _, debugging) = await StartAsync(kernel, form, relay);
                Assert.True(await MainWindow.Until(() => relay.OnlineDebug.ReadInstructions.Length > 0), "the relay was asked for no value");
                Assert.True(relay.OnlineDebug.Started);
                Assert.IsType<OnlineDebuggingMainFormState>(form.Presenter.MainFormState);

                bool Shows(string text) => document.ActiveLayer.Nodes.OfType<ShapeValue>().Any(shape => shape.Visible && shape.Text == text);
                foreach (var value in new[] { 7, 9 })
                {
                    lock (relay.OnlineDebug.StackValues)
                        foreach (var instruction in relay.OnlineDebug.ReadInstructions)
                            relay.OnlineDebug.StackValues[instruction] = value;
                    Assert.True(await MainWindow.Until(() => Shows(value.ToString())), $"the scheme does not show {value}");
                    Assert.False(document.IsModified, $"the project is marked modified while it shows {value}");
                }

                relay.Silent = true;
                Assert.True(await MainWindow.Until(() => notAnswered), "the silent relay was not reported");
                Assert.True(await Task.WhenAny(debugging, Task.Delay(10000)) == debugging, "debugging did not end");
                Assert.IsNotType<OnlineDebuggingMainFormState>(form.Presenter.MainFormState);
                Assert.Empty(document.ActiveLayer.Nodes.OfType<ShapeValue>());
                Assert.False(document.IsModified);
            }, onDialog: dialog =>
            {
                if (dialog is not DeviceNotAnsweredView)
                    return false;
                notAnswered = true;
                dialog.DialogResult = DialogResult.Cancel;
                return true;
            });
        }

        /// <summary>
        /// A click on the value of Q1's input, or of an OR's input in I1, I2 → OR → Q1, during online
        /// debugging goes through the mouse action service of online debugging and the value click
        /// handler to the value presenter and its editor; the value entered there and confirmed is
        /// written into the relay.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AValueEnteredOnTheSchemeIsWrittenIntoTheRelay(bool throughOr)
        {
            using var relay = new ModbusTcpRelay(0, "PR200-24.2", "2.1.7", "42");
            relay.Start();
            MainWindow.Run(async (kernel, form) =>
            {
                var (_, view, block, debugging) = await StartAsync(kernel, form, relay, throughOr);
                ShapeValue shape = null;
                Assert.True(await MainWindow.Until(() => (shape = block.InputsValueShapes.FirstOrDefault()) is { Visible: true, Text.Length: > 0 }),
                    $"the scheme does not show the value of {block.Title}'s input");

                // The editor window cannot show under Mono: the user's answer stands in for it.
                var resolver = (IShapeValueClickHandlerResolver)Field(shape.MouseActionService, "_shapeValueClickHandlerResolver");
                var clickHandler = resolver.Resolve(shape);
                var factory = (IFbValuePresenterFactory)Field(clickHandler, "_fbValuePresenterFactory");
                var user = new UserAnswer(factory, "1");
                clickHandler.GetType().GetField("_fbValuePresenterFactory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(clickHandler, user);

                shape.OnMouseDown(new NMouseEventArgs(view, MouseButtons.Left, new NPointF(), shape));
                Assert.True(user.Shown, "no value editor was opened");
                Assert.True(await MainWindow.Until(() => { lock (relay.OnlineDebug.StackValues) return relay.OnlineDebug.StackValues.ContainsValue(1); }),
                    "the value was not written into the relay");
                Assert.True(await MainWindow.Until(() => shape.Text == "1"), "the scheme does not show the value written");

                form.Presenter.DisableOnlineDebugMode(view);
                await Task.WhenAny(debugging, Task.Delay(10000));
            });
        }

        /// <summary>
        /// A new project for the relay with input I1 wired to output Q1 (or I1 and I2 wired through
        /// an OR from the palette to Q1), all in sight, the relay holding that program, and online
        /// debugging started; the block before Q1 or Q1 itself.
        /// </summary>
        private static async Task<(DrawingDocument, DrawingView, Element, Task)> StartAsync(IKernel kernel, Form1 form, ModbusTcpRelay relay,
            bool throughOr = false)
        {
            MainWindow.JoinStModule(kernel);
            var document = await MainWindow.NewProjectAsync(kernel, form, "pr200-24.2");
            form.WindowState = FormWindowState.Maximized;
            form.Device.IpAddress = "127.0.0.1";
            form.Device.TcpPort = (ushort)relay.Port;
            form.Device.ConnectionType = ConnectionType.Ethernet;
            Assert.True(await MainWindow.Until(() => form.ConnectedDescription != null), "the relay was not found");

            var view = (DrawingView)document.GetMainView();
            Element input = document.ActiveLayer.Nodes.OfType<ElementInput>().First();
            var output = document.ActiveLayer.Nodes.OfType<ElementOutput>().First();
            Element block = output;
            if (throughOr)
            {
                block = SchemeEditorJobsTests.PlaceFromPalette(form, view, Properties.Resources.String11, 300, 100);
                var inputs = document.ActiveLayer.Nodes.OfType<ElementInput>().Take(2).ToList();
                for (var i = 0; i < inputs.Count; i++)
                    document.Connect(inputs[i].PortConnections.Single(), block.PortConnections.ElementAt(i), Connector.Factory);
                input = block;
            }
            output.Translate(input.Bounds.Right + 100 - output.Bounds.Left, input.Bounds.Top - output.Bounds.Top);
            document.Connect(input.PortConnections.First(port => port.TypePort == PortType.Output),
                output.PortConnections.First(port => port.TypePort == PortType.Input), Connector.Factory);
            // The program as the loader writes it into the relay.
            var program = await view.CreateUserPrograms(CancellationToken.None);
            relay.OnlineDebug.Program = program.Program.Generator.GetPrograms()
                .SelectMany(item => item.GetCode()).Select(item => (byte)item).ToArray();
            // As a save leaves it.
            document.IsModified = false;
            return (document, view, block, form.Presenter.EnableOnlineDebugMode(view, form.Device));
        }

        internal static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// The user at the value editor: the program's presenter is made with the value entered and
        /// opens its editor, which is confirmed.
        /// </summary>
        internal sealed class UserAnswer : IFbValuePresenterFactory
        {
            private readonly IFbValuePresenterFactory _factory;
            private readonly string _value;

            public UserAnswer(IFbValuePresenterFactory factory, string value)
            {
                _factory = factory;
                _value = value;
            }

            public bool Shown { get; private set; }

            public IFbValuePresenter CreatePresenter(VariableType variableType, string preferredValue, Element parentElement) =>
                new Confirmed(this, _factory.CreatePresenter(variableType, _value, parentElement));

            public IFbArrayValuePresenter CreateArrayPresenter(IOnlineDebugArrayPinShape arrayPinShape, byte[] preferredValues, string elementName,
                ArrayType arrayType, ArrayStackLayout layout, int commandsBufferAvailableSize, bool areAllValuesFixedEnabled) =>
                throw new InvalidOperationException();

            private sealed class Confirmed : IFbValuePresenter
            {
                private readonly UserAnswer _user;
                private readonly IFbValuePresenter _presenter;

                public Confirmed(UserAnswer user, IFbValuePresenter presenter)
                {
                    _user = user;
                    _presenter = presenter;
                }

                public bool IsFixedValue
                {
                    get => _presenter.IsFixedValue;
                    set => _presenter.IsFixedValue = value;
                }

                public string Value => _presenter.Value;

                public bool ChangeValue(IWin32Window parent)
                {
                    _presenter.ChangeValue(parent);
                    _user.Shown = true;
                    return true;
                }

                public DebugValue GetDebugValue(int stackCellIndex) => _presenter.GetDebugValue(stackCellIndex);
            }
        }
    }
}
