// Stands in for the panel of the maker's master Modbus module: the slave devices of the master and
// the variables of the one selected, added (a device also from a device template file), changed and
// removed through the commands of the module's host, whose answers it shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Windows.Forms;
using CommandProcessor;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.Serialization;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.CommandResults.Master;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.Commands.Master;
using RelayType = Jalmenex.ProgrammableRelay.VariableType;

namespace MasterModbus.Main
{
    public sealed class MasterView : UserControl
    {
        private readonly ICommandProcessor _host;
        private readonly IShowingMessage _messages;
        private readonly ListBox _devices = new ListBox { Name = "devicesList" };
        private readonly TextBox _deviceName = new TextBox { Name = "deviceNameBox", Text = "Device" };
        private readonly ComboBox _interfaces = new ComboBox { Name = "interfaceBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown _address = new NumericUpDown { Name = "addressBox", Minimum = 1, Maximum = 247, Value = 1 };
        private readonly TextBox _ipAddress = new TextBox { Name = "ipAddressBox", Text = "0.0.0.0" };
        private readonly ListBox _variables = new ListBox { Name = "variablesList" };
        private readonly ComboBox _type = new ComboBox { Name = "typeBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox _function = new ComboBox { Name = "functionBox", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown _register = new NumericUpDown { Name = "registerBox", Maximum = ushort.MaxValue };
        private readonly NumericUpDown _bit = new NumericUpDown { Name = "bitBox", Maximum = 15 };
        private readonly NumericUpDown _count = new NumericUpDown { Name = "registerCountBox", Minimum = 1, Maximum = 125, Value = 1 };
        private bool _showing;

        public MasterView(ICommandProcessor host, IShowingMessage messages)
        {
            _host = host;
            _messages = messages;
            _type.Items.AddRange(Enum.GetValues(typeof(VariableType)).Cast<object>().ToArray());
            _function.Items.AddRange(Enum.GetValues(typeof(ModbusFunction)).Cast<object>().ToArray());
            _type.SelectedItem = VariableType.Boolean;
            _function.SelectedItem = ModbusFunction.OxO1;

            Add(0, 260, new Label { Text = "Ведомые устройства" }, _devices, new Label { Text = "Имя" }, _deviceName,
                new Label { Text = "Интерфейс" }, _interfaces, new Label { Text = "Адрес" }, _address, new Label { Text = "IP-адрес" }, _ipAddress,
                Button("addDeviceButton", "Добавить устройство", AddDevice), Button("templateButton", "Из шаблона...", AddDeviceFromTemplate),
                Button("removeDeviceButton", "Удалить устройство", () =>
                {
                    Send(new RemoveSlaveDeviceCommand(Device.UniqueId));
                    ShowDevices(true);
                }));
            Add(270, 400, new Label { Text = "Переменные" }, _variables, new Label { Text = "Тип" }, _type,
                new Label { Text = "Функция" }, _function, new Label { Text = "Регистр" }, _register, new Label { Text = "Бит" }, _bit,
                new Label { Text = "Число регистров" }, _count, Button("addVariableButton", "Добавить переменную", AddVariable),
                Button("removeVariableButton", "Удалить переменную", () =>
                {
                    Send(new RemoveVariableFromSlaveDeviceCommand(Variable.UniqueId, Device.UniqueId));
                    ShowVariables(true);
                }));

            _devices.SelectedIndexChanged += (_, _) =>
            {
                if (!_showing)
                    ShowVariables(false);
            };
            _variables.SelectedIndexChanged += (_, _) => ShowVariable();
            _type.SelectedIndexChanged += (_, _) => Change(() => new ChangeVariableTypeCommand((VariableType)_type.SelectedItem,
                (uint)_register.Value, (int)_count.Value, (uint)_bit.Value, (ModbusFunction)_function.SelectedItem, Variable.UniqueId, Device.UniqueId));
            _function.SelectedIndexChanged += (_, _) => Change(() => new ChangeVariableFunctionCommand(Request(), Variable.UniqueId, Device.UniqueId));
            _register.ValueChanged += (_, _) => Change(() => new ChangeVariableRegisterCommand(Request(), Variable.UniqueId, Device.UniqueId));
            _bit.ValueChanged += (_, _) => Change(() => new ChangeVariableBitCommand(Request(), Variable.UniqueId, Device.UniqueId));
            _count.ValueChanged += (_, _) => Change(() => new ChangeVariableRegisterCountCommand(Request(), Variable.UniqueId, Device.UniqueId));

            // The interfaces of the device that the project is for, from its description.
            if (Send(new GetProjectSettingsCommand()) is GetProjectSettingsResult settings)
            {
                using var description = JsonDocument.Parse(settings.DeviceDescription);
                if (description.RootElement.GetProperty("DeviceFamily").TryGetProperty("DeviceInterfaces", out var interfaces))
                    _interfaces.Items.AddRange(interfaces.EnumerateArray().Select(item => new Item<(string, int)>((item.GetProperty("Name").GetString(),
                        item.GetProperty("InterfaceType").GetInt32()), item.GetProperty("DisplayName").GetString() ?? item.GetProperty("Name").GetString())).ToArray());
                _interfaces.SelectedIndex = _interfaces.Items.Count > 0 ? 0 : -1;
            }
            ShowDevices(false);
        }

        private SlaveDeviceData Device => _devices.SelectedItem is Item<SlaveDeviceData> item ? item.Value : throw new InvalidOperationException("Выберите устройство");

        private RemoteNetworkVariableData Variable => _variables.SelectedItem is Item<RemoteNetworkVariableData> item ? item.Value : throw new InvalidOperationException("Выберите переменную");

        private void Add(int left, int width, params Control[] controls)
        {
            var top = 0;
            foreach (var control in controls)
            {
                control.SetBounds(left, top, width, control is ListBox ? 120 : control.Height);
                top += control.Height + 2;
                Controls.Add(control);
            }
        }

        private Button Button(string name, string text, Action action)
        {
            var button = new Button { Name = name, Text = text };
            button.Click += (_, _) =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    Send(DisplayWarningCommand.FromException(exception));
                }
            };
            return button;
        }

        /// <summary>
        /// Sends the command to the host and shows what it refused; the host's answer.
        /// </summary>
        private CommandResult Send(Command command)
        {
            var result = _host.Handle(command);
            var refusal = result switch
            {
                ErrorResult error => error.Exception.Message,
                VariableHasReferencesResult references => references.Message,
                VariableCanNotBeAddedResult notAdded => notAdded.Message,
                VariableAddressesIntersectedResult intersected => intersected.Message,
                _ => null
            };
            if (refusal != null)
                _messages.ShowMessage(refusal, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation, this);
            return result;
        }

        private (string Name, int Type) Interface => _interfaces.SelectedItem is Item<(string, int)> item ? item.Value : throw new InvalidOperationException("Выберите интерфейс");

        private void AddDevice()
        {
            var (name, type) = Interface;
            var ethernet = type == (int)InterfaceType.Ethernet;
            var id = Guid.NewGuid();
            Send(new AddNewSlaveDeviceCommand(new SlaveDeviceData(id, _deviceName.Text, (InterfaceType)type,
                ethernet ? ModbusProtocol.TcpIp : ModbusProtocol.Rtu, (int)_address.Value, name, 3, 1000, IPAddress.Parse(_ipAddress.Text),
                502, string.Empty, Guid.Empty, Guid.Empty, false, false, false, 1, new Guid[0], new SlaveDeviceMetaData(Guid.Empty, DateTime.Now),
                string.Empty, string.Empty)));
            ShowDevices(false, id);
        }

        /// <summary>
        /// A device of a template file (.dvtpe) on the interface chosen, with the template's variables.
        /// </summary>
        private void AddDeviceFromTemplate()
        {
            var (name, type) = Interface;
            string fileName;
            using (var dialog = new OpenFileDialog { Filter = "*.dvtpe|*.dvtpe" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                fileName = dialog.FileName;
            }
            var serializer = new DeviceTemplateSerializer();
            serializer.Deserialize(new[] { File.ReadAllBytes(fileName) });
            var stored = serializer.LoadAll().Single();
            var template = stored.Template;
            var device = new SlaveDeviceData(Guid.NewGuid(), stored.MetaData.Name, (InterfaceType)type,
                type == (int)InterfaceType.Ethernet ? ModbusProtocol.TcpIp : ModbusProtocol.Rtu, (int)template.Address, name, (int)template.Attempts,
                (int)template.TimeOut, template.IpAddress?.Length == 4 ? new IPAddress(template.IpAddress) : IPAddress.Any, template.Port, template.Comment,
                Guid.Empty, Guid.Empty, template.IsElderRegForward, template.IsElderByteForward, template.UseGroupRequests,
                (ushort)template.RegistersPerRequestCount, new Guid[0], new SlaveDeviceMetaData(stored.MetaData.UniqueId, DateTime.Now),
                template.VariableNamesPrefix, template.VariableNamesPostfix);
            Send(new AddNewSlaveDeviceFromTemplateCommand(device, template.VariableModels.Select(item => new RemoteNetworkVariableData(Guid.NewGuid(),
                item.Name, ToType((RelayType)item.DataType), item.Register, item.BitNumber, item.Comment,
                ToFunction(item.ReadFunction != 0 ? item.ReadFunction : item.WriteFunction), (int)item.PollingPeriod, item.RegisterCount,
                default, item.WritedVariableToChanged ?? false)).ToList()));
            ShowDevices(false, device.UniqueId);
        }

        private void AddVariable()
        {
            var id = Guid.NewGuid();
            Send(new AddNewVariableToSlaveDeviceCommand(new RemoteNetworkVariableData(id, string.Empty, (VariableType)_type.SelectedItem,
                (uint)_register.Value, (uint)_bit.Value, string.Empty, (ModbusFunction)_function.SelectedItem, 0, (int)_count.Value), Device.UniqueId));
            ShowVariables(false, id);
        }

        private ModbusRequest Request() => new ModbusRequest((uint)_register.Value, (int)_count.Value, (uint)_bit.Value,
            (ModbusFunction)_function.SelectedItem, (VariableType)_type.SelectedItem);

        /// <summary>
        /// A field of the selected variable changed by the user: the host's command, then the
        /// variable as the host keeps it.
        /// </summary>
        private void Change(Func<Command> command)
        {
            if (_showing || _variables.SelectedItem == null)
                return;
            Send(command());
            ShowVariables(true);
        }

        /// <summary>
        /// The devices as the host keeps them, the one given selected, else the one that was (kept only
        /// when asked), else the last.
        /// </summary>
        private void ShowDevices(bool keep, Guid? select = null)
        {
            select ??= keep && _devices.SelectedItem is Item<SlaveDeviceData> selected ? selected.Value.UniqueId : null;
            var devices = (Send(new GetSlaveDevicesCommand()) as GetSlaveDevicesResult)?.SlaveDevices ?? new SlaveDeviceData[0];
            var items = devices.Select(item => new Item<SlaveDeviceData>(item, $"{item.Name} ({item.InterfaceName}, {item.Address})")).ToArray();
            _showing = true;
            _devices.Items.Clear();
            _devices.Items.AddRange(items);
            _devices.SelectedItem = items.FirstOrDefault(item => item.Value.UniqueId == select) ?? items.LastOrDefault();
            _showing = false;
            ShowVariables(false);
        }

        private void ShowVariables(bool keep, Guid? select = null)
        {
            select ??= keep && _variables.SelectedItem is Item<RemoteNetworkVariableData> selected ? selected.Value.UniqueId : null;
            var variables = _devices.SelectedItem is Item<SlaveDeviceData> device
                ? (Send(new GetSlaveDeviceVariablesCommand(device.Value.UniqueId)) as GetSlaveDeviceVariablesResult)?.Variables
                : null;
            var items = (variables ?? new RemoteNetworkVariableData[0]).Select(item => new Item<RemoteNetworkVariableData>(item,
                $"{item.NameVariable}: {item.Type}, {item.Function}, {item.Register}.{item.Bit} x{item.RegisterCount}")).ToArray();
            _showing = true;
            _variables.Items.Clear();
            _variables.Items.AddRange(items);
            _variables.SelectedItem = items.FirstOrDefault(item => item.Value.UniqueId == select) ?? items.LastOrDefault();
            _showing = false;
            ShowVariable();
        }

        private void ShowVariable()
        {
            if (_showing || !(_variables.SelectedItem is Item<RemoteNetworkVariableData> item))
                return;
            _showing = true;
            _type.SelectedItem = item.Value.Type;
            _function.SelectedItem = item.Value.Function;
            _register.Value = item.Value.Register;
            _bit.Value = Math.Min(item.Value.Bit, 15);
            _count.Value = Math.Max(item.Value.RegisterCount, 1);
            _showing = false;
        }

        private static VariableType ToType(RelayType type) => type switch
        {
            RelayType.BOOL => VariableType.Boolean,
            RelayType.Byte => VariableType.Byte,
            RelayType.UInt32 => VariableType.UInt,
            RelayType.Int32 or RelayType.Long => VariableType.Long,
            RelayType.Float32 => VariableType.Float,
            RelayType.Array => VariableType.Array,
            _ => VariableType.None
        };

        private static ModbusFunction ToFunction(int code) => code switch
        {
            1 => ModbusFunction.OxO1,
            2 => ModbusFunction.OxO2,
            3 => ModbusFunction.OxO3,
            4 => ModbusFunction.OxO4,
            5 => ModbusFunction.OxO5,
            6 => ModbusFunction.OxO6,
            15 => ModbusFunction.OxOf,
            16 => ModbusFunction.Ox1O,
            _ => ModbusFunction.None
        };

        private sealed class Item<T>
        {
            public Item(T value, string text)
            {
                Value = value;
                Text = text;
            }

            public T Value { get; }

            public string Text { get; }

            public override string ToString() => Text;
        }
    }
}
