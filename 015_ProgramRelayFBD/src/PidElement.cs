/*
 * Defines the PID controller block of the diagram and its settings. A new block starts from fixed
 * defaults, a saved one is rebuilt from a snapshot, and CreateSnapshot writes the same seven
 * settings back. When the program is built, BuildToProgram passes the settings as arguments of the
 * Pid block call, and GetValueToBuilder hands out the same values by name. The nested PropertyPid
 * holds the settings and gives each clone its own copies of the values.
 */
using System;
using System.ComponentModel;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Элемент ПИД-регулятора: при включённом входе E ведёт значение Pv к уставке Sp, выход Pwr -
	/// мощность в пределах от минимума до максимума; при выключенном E на выходе мощность по
	/// умолчанию.
	/// </summary>
	[Serializable]
	public sealed class PidElement : ElementBlock, IBuilderContract, IExclusiveElement
	{
		public PidElement() { }

		/// <summary>
		/// Defaults are Kp 10, Ti 10, Td 0, default power 0, power limits 0 to 100, and heater
		/// mode.
		/// </summary>
		public PidElement(string title, FB typeFB) : base(title, FunctionalBlocksDirector.From<PidElement>(), new NPointF(), false, typeFB)
		{
			descriptor = Resources.String606;
			groupName = Resources.String656;
			property = new PropertyPid(this, 10f, 10f, 0f, 0f, 0f, 100f, PidMode.Heater);
		}

		/// <summary>
		/// Used only by FromSnapshot, so the settings come from the snapshot instead of the
		/// defaults.
		/// </summary>
		private PidElement(PidElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot.ElementBlockSnapshot, buildDirector)
		{
			groupName = Resources.String656;
			property = new PropertyPid(this, snapshot);
		}

		internal static PidElement FromSnapshot(PidElementSnapshot snapshot)
		{
			// The element is constructed first; only then is the base element state restored from
			// the inner element snapshot.
			var element = new PidElement(snapshot, FunctionalBlocksDirector.From<PidElement>());
			element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
			return element;
		}

		public PidElementSnapshot CreateSnapshot()
		{
			var pid = (PropertyPid)property;
			// Each setting value is converted to float. The arguments go in the order Kp, Ti, Td,
			// default power, minimum, maximum, mode, which is the order in which FromSnapshot
			// reads them back.
			return new PidElementSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(pid.Kp.Value), Convert.ToSingle(pid.Ti.Value),
				Convert.ToSingle(pid.Td.Value), Convert.ToSingle(pid.Power.Value), Convert.ToSingle(pid.PowerMin.Value),
				Convert.ToSingle(pid.PowerMax.Value), pid.Mode);
		}

		/// <summary>
		/// Входы E, Pv и Sp уже в стеке; настройки регулятора передаются блоку, выход Pwr остаётся
		/// в стеке.
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var pid = (PropertyPid)property;
			var instance = program.GetBlockInstanceForElement(this, FB.Pid);
			// Arguments follow the block's order: instance id, simulator time, Kp, Ti, Td, default
			// power, minimum, maximum, then true for cooler mode and false for heater mode.
			Methods.Blocks[FB.Pid].Invoke(program, new object[]
			{
				instance.InstanceId, compiler.GetSimulatorTime(), Convert.ToSingle(pid.Kp.Value), Convert.ToSingle(pid.Ti.Value),
				Convert.ToSingle(pid.Td.Value), Convert.ToSingle(pid.Power.Value), Convert.ToSingle(pid.PowerMin.Value),
				Convert.ToSingle(pid.PowerMax.Value), pid.Mode == PidMode.Cooler
			});
			// The instance is added to the code only after the block method has been invoked on
			// the program.
			program.AddFunctionalBlockToCode(instance);
		}

		public object GetValueToBuilder(string nameProperty, IProgram program)
		{
			var pid = (PropertyPid)property;
			// Names are matched case-insensitively, so "kp" and "Kp" both give Kp. Any other name
			// throws NotSupportedException with the name in its message.
			switch (nameProperty.ToUpperInvariant())
			{
				case "MODE":
					// Mode becomes a flag that is true only for cooler mode.
					return pid.Mode == PidMode.Cooler;
				case "KP":
					return Convert.ToSingle(pid.Kp.Value);
				case "TI":
					return Convert.ToSingle(pid.Ti.Value);
				case "TD":
					return Convert.ToSingle(pid.Td.Value);
				case "POWER_DEF":
					return Convert.ToSingle(pid.Power.Value);
				case "PMAX":
					return Convert.ToSingle(pid.PowerMax.Value);
				case "PMIN":
					return Convert.ToSingle(pid.PowerMin.Value);
				default:
					throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
			}
		}

		public int IdFB => (int)typeFB;

		public bool CheckCompatibility(DeviceDescription description, out string error)
		{
			error = null;
			// With no device description the element counts as compatible. Otherwise the
			// description's element list must contain an item equal to this element.
			if (description == null || description.listElements.Exists(item => Equals(item)))
				return true;
			// The message names the element title and depends on whether the element has a parent.
			error = Parent != null
				? string.Format(Resources.String324, Title)
				: string.Format(Resources.String325, Title);
			return false;
		}

		/// <summary>
		/// Holds the settings of one PID element, set through Init from either explicit values or a
		/// snapshot.
		/// </summary>
		[Serializable]
		private sealed class PropertyPid : PropertyElement
		{
			private PidMode _mode;
			private ValuePropertyEx _kp;
			private ValuePropertyEx _ti;
			private ValuePropertyEx _td;
			private ValuePropertyEx _power;
			private ValuePropertyEx _powerMin;
			private ValuePropertyEx _powerMax;

			public PropertyPid() { }

			internal PropertyPid(Element element, float kp, float ti, float td, float power, float powerMin, float powerMax, PidMode mode)
				: base(element)
			{
				Init(kp, ti, td, power, powerMin, powerMax, mode);
			}

			internal PropertyPid(Element element, PidElementSnapshot snapshot) : base(element, snapshot.ElementBlockSnapshot.ElementSnapshot)
			{
				Init(snapshot.KpValue, snapshot.KiValue, snapshot.KdValue, snapshot.PowerValue, snapshot.PowerMin, snapshot.PowerMax,
					snapshot.Mode);
			}

			private void Init(float kp, float ti, float td, float power, float powerMin, float powerMax, PidMode mode)
			{
				// Each value is created with its bounds: Kp 0 to 9999, Ti and Td 0 to 4000, and
				// default power and both limits -9999 to 9999.
				_kp = new ValuePropertyEx(kp, 0f, 9999f);
				_ti = new ValuePropertyEx(ti, 0f, 4000f);
				_td = new ValuePropertyEx(td, 0f, 4000f);
				_power = new ValuePropertyEx(power, -9999f, 9999f);
				_powerMin = new ValuePropertyEx(powerMin, -9999f, 9999f);
				_powerMax = new ValuePropertyEx(powerMax, -9999f, 9999f);
				_mode = mode;
			}

			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String612")]
			[MyDescription("PID_ModeParameterDescription")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			public PidMode Mode
			{
				get => _mode;
				set => _mode = value;
			}

			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String607")]
			[MyDescription("String634")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Kp
			{
				get => _kp;
				set => _kp = value;
			}

			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String608")]
			[MyDescription("String635")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Ti
			{
				get => _ti;
				set => _ti = value;
			}

			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String609")]
			[MyDescription("String636")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Td
			{
				get => _td;
				set => _td = value;
			}

			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String610")]
			[MyDescription("String611")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Power
			{
				get => _power;
				set => _power = value;
			}

			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String627")]
			[MyDescription("String632")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx PowerMin
			{
				get => _powerMin;
				set => _powerMin = value;
			}

			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String626")]
			[MyDescription("String633")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx PowerMax
			{
				get => _powerMax;
				set => _powerMax = value;
			}

			public override object Clone()
			{
				// Each value field of the copy is set to a Clone of this object's value, so the
				// copy does not refer to the same value objects as the original.
				var clone = (PropertyPid)base.Clone();
				clone._kp = (ValuePropertyEx)_kp.Clone();
				clone._ti = (ValuePropertyEx)_ti.Clone();
				clone._td = (ValuePropertyEx)_td.Clone();
				clone._power = (ValuePropertyEx)_power.Clone();
				clone._powerMin = (ValuePropertyEx)_powerMin.Clone();
				clone._powerMax = (ValuePropertyEx)_powerMax.Clone();
				return clone;
			}
		}
	}
}
