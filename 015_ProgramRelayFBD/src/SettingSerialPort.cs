/*
 * Modal dialog that edits how the program reaches a Device: either a serial port with a bit rate
 * and a device address, or an IP address. The controls are filled from the device when the form is
 * built, and the radio buttons switch which group of controls is enabled. The device is written
 * only in OnFormClosing, when the dialog closes with OK and the IP check passes; Cancel leaves the
 * device untouched.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Окно настройки связи с прибором: последовательный порт со скоростью и адресом прибора или
	/// адрес прибора в сети Ethernet. Настройки переносятся в прибор только по кнопке OK.
	/// </summary>
	public sealed class SettingSerialPort : NForm
	{
		/// <summary>
		/// Each named value equals the bit rate it stands for, so a cast to int gives the rate to
		/// store; None is kept out of the rate list.
		/// </summary>
		public enum BaudRate
		{
			None = 0,
			[Description("2400")] b2400 = 2400,
			[Description("4800")] b4800 = 4800,
			[Description("9600")] b9600 = 9600,
			[Description("14400")] b14400 = 14400,
			[Description("19200")] b19200 = 19200,
			[Description("28800")] b28800 = 28800,
			[Description("38400")] b38400 = 38400,
			[Description("57600")] b57600 = 57600,
			[Description("115200")] b115200 = 115200
		}

		public enum StopBits
		{
			None = 0,
			[Description("1")] one = 1,
			[Description("2")] two = 2
		}

		public enum DataBits
		{
			[Description("7")] data_7 = 7,
			[Description("8")] data_8 = 8
		}

		public enum Parity
		{
			[Description("нет")] no = 0,
			[Description("нечет")] odd = 1,
			[Description("чет")] even = 2
		}

		/// <summary>
		/// Порт и скорость, с которыми программа ищет прибор по команде извне.
		/// </summary>
		public sealed class SettingPort
		{
			public SettingPort(string port, BaudRate bps)
			{
				Port = port;
				bPS = bps;
			}

			public string Port { get; }

			public BaudRate bPS { get; }
		}

		private readonly Device _device;
		private readonly RadioButton _serialPortButton = new RadioButton { Text = "COM-порт", AutoSize = true };
		private readonly RadioButton _ethernetButton = new RadioButton { Text = "Ethernet", AutoSize = true };
		/// <summary>
		/// DropDown style lets the user type a port name that is not in the list.
		/// </summary>
		private readonly ComboBox _portNames = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Width = 120 };
		private readonly ComboBox _baudRates = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120, FormattingEnabled = true };
		/// <summary>
		/// Range is 1 to 247; the constructor clamps the stored address into it.
		/// </summary>
		private readonly NumericUpDown _address = new NumericUpDown { Minimum = 1, Maximum = 247, Width = 120 };
		private readonly TextBox _ipAddress = new TextBox { Width = 120 };

		/// <summary>
		/// Окно открывается только в обычном состоянии главного окна; состояние лишь подтверждает
		/// это вызывающему.
		/// </summary>
		public SettingSerialPort(Device device, BaseMainFormState mainFormState)
		{
			_device = device ?? throw new ArgumentNullException(nameof(device));
			Text = "Настройка связи с прибором";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			_portNames.Items.AddRange(SerialPort.GetPortNames().Cast<object>().ToArray());
			_portNames.Text = device.PortName;
			_baudRates.Items.AddRange(Enum.GetValues(typeof(BaudRate)).Cast<BaudRate>().Where(item => item != BaudRate.None).Cast<object>().ToArray());
			// Shows each rate as its number, so b9600 appears as 9600 rather than as the enum
			// name.
			_baudRates.Format += (_, e) => e.Value = ((int)(BaudRate)e.ListItem).ToString();
			// A stored rate that is not an enum value, such as 12345, is shown as 115200 and is
			// saved as 115200 on OK in serial mode.
			_baudRates.SelectedItem = Enum.IsDefined(typeof(BaudRate), device.BaudRate) ? (BaudRate)device.BaudRate : BaudRate.b115200;
			// Clamps out-of-range addresses, so 0 becomes 1 and 300 becomes 247; NumericUpDown
			// throws when Value is set outside its limits.
			_address.Value = Math.Max(_address.Minimum, Math.Min(_address.Maximum, device.AddressDevice));
			_ipAddress.Text = device.IpAddress;
			// Any connection type other than Ethernet starts in serial mode.
			_serialPortButton.Checked = device.ConnectionType != ConnectionType.Ethernet;
			_ethernetButton.Checked = device.ConnectionType == ConnectionType.Ethernet;
			// One handler suffices: both buttons share the layout panel, so checking either
			// unchecks the other, and the serial button's CheckedChanged fires on every switch.
			_serialPortButton.CheckedChanged += (_, _) => UpdateEnabled();
			UpdateEnabled();

			// Buttons with a DialogResult close the form with that result, which OnFormClosing
			// reads.
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;
			FormClosing += OnFormClosing;

			var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
			layout.Controls.Add(_serialPortButton, 0, 0);
			layout.Controls.Add(new Label { Text = "Порт", AutoSize = true }, 0, 1);
			layout.Controls.Add(_portNames, 1, 1);
			layout.Controls.Add(new Label { Text = "Скорость, бит/с", AutoSize = true }, 0, 2);
			layout.Controls.Add(_baudRates, 1, 2);
			layout.Controls.Add(new Label { Text = "Адрес прибора", AutoSize = true }, 0, 3);
			layout.Controls.Add(_address, 1, 3);
			layout.Controls.Add(_ethernetButton, 0, 4);
			layout.Controls.Add(new Label { Text = "IP-адрес", AutoSize = true }, 0, 5);
			layout.Controls.Add(_ipAddress, 1, 5);
			layout.Controls.Add(ok, 0, 6);
			layout.Controls.Add(cancel, 1, 6);
			Controls.Add(layout);
		}

		private void UpdateEnabled()
		{
			var serial = _serialPortButton.Checked;
			_portNames.Enabled = serial;
			_baudRates.Enabled = serial;
			_address.Enabled = serial;
			_ipAddress.Enabled = !serial;
		}

		/// <summary>
		/// Неверный IP-адрес не закрывает окно.
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				return;

			// An IP address that does not parse after trimming keeps the dialog open with focus on
			// the field, and nothing is written to the device.
			if (_ethernetButton.Checked && !IPAddress.TryParse(_ipAddress.Text.Trim(), out _))
			{
				_ipAddress.Focus();
				e.Cancel = true;
				return;
			}

			// Only the chosen connection's fields are written. The others keep their previous
			// values, so switching to Ethernet leaves PortName, BaudRate and AddressDevice as they
			// were.
			if (_ethernetButton.Checked)
			{
				_device.IpAddress = _ipAddress.Text.Trim();
				_device.ConnectionType = ConnectionType.Ethernet;
			}
			else
			{
				_device.PortName = _portNames.Text.Trim();
				_device.BaudRate = (int)(BaudRate)_baudRates.SelectedItem;
				_device.AddressDevice = (int)_address.Value;
				_device.ConnectionType = ConnectionType.SerialPort;
			}
		}
	}
}
