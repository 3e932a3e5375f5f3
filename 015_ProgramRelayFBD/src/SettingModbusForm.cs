/*
 * Shows serial-link settings for a device in a PropertyGrid inside a modal dialog, and each setter
 * writes the edited value straight into device setting strings. The nested Property wraps a view:
 * baud rate uses the device taken from that view, while stop bits, the address change handler and
 * the float ordering values go through Program.MainForm. Building the form with a view creates the
 * Property and disposes it when the form is disposed. OnLoadForm then binds it to the grid. After
 * each grid edit, any error message from the edited property's converter is shown in a message
 * box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Nevron.UI.WinForm.Controls;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using NVPGrid = ProgramRelayFBD;

namespace ProgramRelayFBD
{
	public class SettingModbusForm : NForm
	{ 
		public class Property : PropertyBase, IPropertyElement, IDisposable
		{
			/// <summary>
			/// Holds the address limited to 1..254. It is created in the constructor, and its
			/// ValueChanged event copies the new number into the main form's device Addr text.
			/// </summary>
			ValueProperty address;
			
			Device device;
			/// <summary>On dispose flag</summary>
			[NonSerialized]
			bool disposed = false;
			Jalmenex.ProgrammableRelay.DeviceDescription description;
			
			[NVPGrid.MyCategory("String55")]
			[MyDescription("String502")]
			[MyDisplayName("String439")]
			[TypeConverter(typeof(EnumTypeConverter))]
			public SettingSerialPort.BaudRate bPS {
				get {
					try {
						// The setter stores the rate as the text of the enum's numeric value,
						// which Enum.Parse reads back. Text that is neither a member name nor a
						// number throws ArgumentException and falls through to None.
						return (SettingSerialPort.BaudRate)Enum.Parse(typeof(SettingSerialPort.BaudRate), device.Bps.Value);
					} catch (ArgumentException) {
						// nop
					}
					return SettingSerialPort.BaudRate.None;
				}
				set {
					device.Bps.Value = ((int)value).ToString();
				}
			}

			/// <summary>
			/// Returning false tells the property descriptor that the value needs no persisting, so
			/// the grid never shows it as changed.
			/// </summary>
			public new bool ShouldSerializebPS()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(EnumTypeConverter))]
			[MyDisplayName("String441")]
			[MyDescription("String503")]
			public SettingSerialPort.StopBits StopBit {
				get {
					try {
						// Unlike bPS, this reads and writes the main form's device, not the device
						// taken from the view.
						return (SettingSerialPort.StopBits)Enum.Parse(typeof(SettingSerialPort.StopBits), Program.MainForm.Device.Sbit.Value);
					} catch (ArgumentException) {
						// nop
					}
					return SettingSerialPort.StopBits.None;
				}
				set {
					Program.MainForm.Device.Sbit.Value = ((int)value).ToString();
				}
			}

			public new bool ShouldSerializeStopBit()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[MyDisplayName("String440")]
			[MyDescription("String504")]
			public ValueProperty Address {
				get {
					return address;
				}
				set {
					address = value;
				}
			}

			public new bool ShouldSerializeAddress()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(EnumTypeConverter))]
			[MyDisplayName("String471")]
			public new SettingSerialPort.DataBits LenData {
				get {
					return SettingSerialPort.DataBits.data_8;
				}
			}

			public new bool ShouldSerializeLenData()
			{ 
				// Don't serialize 
				return false; 
			}

			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(EnumTypeConverter))]
			[MyDisplayName("String472")]
			public new SettingSerialPort.Parity Prty {
				get {
					return SettingSerialPort.Parity.no;
				}
			}

			public new bool ShouldSerializePrty()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(EnumTypeConverter))]
			[MyDisplayName("String299")]
			[MyDescription("String300")]
			[BrowsableFloat]
			public EnumOrderFloat OrderRegister {
				get {
					try {
						// Both ArgumentException and FormatException from bad text fall back to
						// Default.
						return (EnumOrderFloat)System.Enum.Parse(typeof(EnumOrderFloat), Program.MainForm.OrderRegister.Value);
					} catch (ArgumentException) {
					} catch (FormatException) {}
					return EnumOrderFloat.Default;
				}
				set {
					try {
						// The "d" format writes the decimal value; for example, a member whose
						// value is 2 is stored as "2", which the getter parses back.
						Program.MainForm.OrderRegister.Value = Enum.Format(typeof(EnumOrderFloat), value, "d");
					} catch (ArgumentException) {
					} catch (FormatException) {}
				}
			}

			bool ShouldSerializeOrderRegister()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[NVPGrid.MyCategory("String55")]
			[TypeConverter(typeof(EnumTypeConverter))]
			[MyDisplayName("String301")]
			[MyDescription("String302")]
			[BrowsableFloat]
			public EnumOrderFloat OrderByte {
				get {
					try {
						return (EnumOrderFloat)Enum.Parse(typeof(EnumOrderFloat), Program.MainForm.OrderByte.Value);
					} catch (ArgumentException) {
					} catch (FormatException) {}
					return EnumOrderFloat.Default;
				}
				set {
					try {
						Program.MainForm.OrderByte.Value = Enum.Format(typeof(EnumOrderFloat), value, "d");
					} catch (ArgumentException) {
					} catch (FormatException) {}
				}
			}

			bool ShouldSerializeOrderByte()
			{ 
				// Don't serialize 
				return false; 
			}
			
			[System.ComponentModel.Browsable(false)]
			public bool CanFloat {
				get {
					// With no connected description this is false, and IsBrowsableProperty then
					// hides OrderRegister and OrderByte.
					return (description != null) && description.CanFloat;
				}
			}

			[System.ComponentModel.Browsable(false)]
			public bool CanString {
				get {
					return (description != null) && description.CanString;
				}
			}
			
			public Property(IFormView view)
			{
				description = view.ConnectedDescription;
				device = view.Device;
				// Falls back to 1 when Addr is not integer text; for example, "abc" gives address
				// 1.
				int address = 1;
				try {
					address = Int32.Parse(device.Addr.Value, System.Globalization.NumberStyles.Integer);
				} catch (ArgumentException) {
				} catch (FormatException) {
				}
				this.address = new ValueProperty(address, 1, 254);
				// This subscription is removed in Dispose(bool).
				this.address.Event.ValueChanged += new ValueChangedEventHandler(Address_ValueChanged);
			}
			
			void Address_ValueChanged(object source, EventArgs args)
			{
				Program.MainForm.Device.Addr.Value = address.Value.ToString();
			}
			
			internal override sealed bool IsBrowsableProperty(System.Reflection.PropertyInfo prInfo) 
			{
				// Properties without BrowsableFloat are always listed; those with it appear only
				// when CanFloat is true.
				if (!Attribute.IsDefined(prInfo, typeof(BrowsableFloatAttribute))) return true;
				return CanFloat;
			}
			
			/// <summary>Метод освобождения ресурсов</summary>
			/// <param name="disposing">Если <see langword="true"/>, то освободить управляемые ресурсы</param>
			void Dispose(bool disposing)
			{
				// The disposed flag makes repeated Dispose calls do nothing after the first.
				if (!disposed) {
					if (disposing) {
						// Освобождать управляемые ресурсы
						// Здесь обязательный код по освобождению управляемых ресурсов
						// Отписываемся от событий
						this.address.Event.ValueChanged -= new ValueChangedEventHandler(Address_ValueChanged);
					}
					disposed = true;
				}
			}
			
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
		
		public Property Settings {
			get {
				// This is null when the form was built with the parameterless constructor.
				return property;
			}
		}
		Property property;
		
		private System.ComponentModel.IContainer components;
		private PropertyGrid propertyModbus;
		private NButton buttonCancel;
		private NButton buttonOK;
		
		/// <summary>
		/// Конструктор модального окна настроек.
		/// </summary>
		public SettingModbusForm()
		{
			InitializeComponent();
		}
	
		public SettingModbusForm(IFormView view) : this()
		{
			property = new Property(view);
			// Ties the Property's unsubscription to the form's lifetime, so the address handler
			// does not outlive the dialog.
			this.Disposed += delegate { property.Dispose(); };
		}

		void propertyModbus_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Если значение является синтаксически неверным, выводим сообщение об этом
			Jalmenex.ExternalInterfaces.Interfaces.IExceptionMessage converter = e.ChangedItem.PropertyDescriptor.Converter as Jalmenex.ExternalInterfaces.Interfaces.IExceptionMessage;
			if(converter != null) {
				string message = converter.Exception.GetBaseException().Message;
				if(!string.IsNullOrEmpty(message))
					MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, Nevron.UI.WinForm.NSystemImages.Exclamation);
			}
		}
		
		void OnLoadForm(object sender, EventArgs e)
		{
			// Binding happens at load, after the view constructor has set property; with the
			// parameterless constructor the grid gets null.
			propertyModbus.SelectedObject = property;
			NativeMethods.ResizeDescriptionArea(propertyModbus, 4);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// OK and Cancel close the modal dialog through their DialogResult values; there are no
		/// click handlers.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingModbusForm));
			this.propertyModbus = new PropertyGrid();
			this.buttonCancel = new NButton();
			this.buttonOK = new NButton();
			this.SuspendLayout();
			// 
			// propertyModbus
			// 
			this.propertyModbus.HelpBackColor = System.Drawing.Color.FromArgb(230, 230, 230);
			this.propertyModbus.HelpForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.propertyModbus.LineColor = System.Drawing.Color.FromArgb(230, 230, 230);
			resources.ApplyResources(this.propertyModbus, "propertyModbus");
			this.propertyModbus.Name = "propertyModbus";
			this.propertyModbus.PropertySort = PropertySort.Categorized;
			this.propertyModbus.ToolbarVisible = false;
			this.propertyModbus.ViewBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
			this.propertyModbus.ViewForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.propertyModbus.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propertyModbus_PropertyValueChanged);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Palette.BaseScheme = (ColorScheme)29;
			this.buttonCancel.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
			this.buttonCancel.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Palette.BaseScheme = (ColorScheme)29;
			this.buttonOK.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
			this.buttonOK.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// SettingModbusForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.propertyModbus);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingModbusForm";
			this.ShowCaptionImage = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.OnLoadForm);
			this.ResumeLayout(false);
		}
	}
}
