/*
 * Builds the device clock node of the settings tree. The factory holds the device and wraps each
 * model it is given in a presenter. The presenter shows the model in a property grid, with a read
 * button above it. Edits in the grid mark the model modified, and the button reads the device
 * clock into the model. UpdateModelFromParameters brings read values in through the model's
 * converters. Dispose releases the button, the grid and the tree node.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.MessageBox;
using Jalmenex.TransportLevel;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// Makes the node of the device clock in the device settings tree: the date, time and correction
    /// of the model in a property grid, with a button that reads the clock of the device.
    /// </summary>
    sealed class DeviceDateTimePresenterFactory : INodeContainerFactory
    {
        private readonly Device _device;

        public DeviceDateTimePresenterFactory(Device device)
        {
            // A null device is rejected here, so the read button always has a device to read from.
            _device = device ?? throw new ArgumentNullException(nameof(device));
        }

        /// <summary>
        /// A model that is not a DateTimeModel makes this cast throw InvalidCastException.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host) =>
            new DeviceDateTimePresenter((DateTimeModel)model, host, _device);

        private sealed class DeviceDateTimePresenter : INodeContainer
        {
            private readonly DateTimeModel _model;
            private readonly Device _device;
            private readonly TreeNodeEx _root;
            private readonly PropertyGrid _content;
            private readonly Button _readButton;

            public DeviceDateTimePresenter(DateTimeModel model, IModuleHost host, Device device)
            {
                _model = model;
                _device = device;
                _root = new TreeNodeEx(this, new NCommand[0]) { Text = Resources.String638 };
                // With no host, the node gets no context commands.
                _root.ContextCommands.AddRange(host?.GetContextCommands(_root) ?? new NCommand[0]);
                _content = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = model };
                // Any edit in the grid sets IsModified on the model.
                _content.PropertyValueChanged += (sender, args) => _model.IsModified = true;
                _readButton = new Button { Text = Resources.ReadDateAndTime, Dock = DockStyle.Top };
                _readButton.Click += OnReadTime;
            }

            public Control TopControl => _readButton;

            public Control Content => _content;

            public void UpdateTreeNodeText()
            {
            }

            public NTreeNode GetTreeNode() => _root;

            public IModelInfo GetModelInfo() => _model;

            /// <summary>
            /// The clock value read with the settings reaches the model through its converters.
            /// </summary>
            public void UpdateModelFromParameters(out string error)
            {
                // Only failing converters add their message. Successful ones give null, which the
                // filter drops, and the messages are joined by new lines. With no converters, or
                // when all succeed, error is an empty string. For example, three converters with
                // one failing as "bad value" give exactly "bad value".
                error = string.Join(Environment.NewLine, (_model.ParameterValueConverters ?? Enumerable.Empty<Helper.ParameterValueBaseConverter>())
                    .Select(converter => converter.UpdateModel(out var converterError) ? null : converterError)
                    .Where(item => !string.IsNullOrEmpty(item)));
                // Redraws the grid so it shows the values the converters wrote.
                _content.Refresh();
            }

            public ValidationResult ValidateData() => ValidationResult.Success;

            private void OnReadTime(object sender, EventArgs e)
            {
                try
                {
                    var rtc = new Parameter("RTC", typeof(TypeRealTime));
                    // The model changes only if the read succeeds and the value parses as a date
                    // and time. Otherwise the click does nothing.
                    if (_device.OpenAndRead(rtc) && DateTime.TryParse(rtc.Value, out var dateTime))
                    {
                        _model.DateTime = dateTime;
                        _content.Refresh();
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading is shown in a message box owned by the grid and is
                    // not passed on to the caller.
                    MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, _content);
                }
            }

            public void Dispose()
            {
                _readButton.Dispose();
                _content.Dispose();
                _root.Dispose();
            }
        }
    }
}
