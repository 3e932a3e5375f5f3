/*
 * Represents a PID regulator block in a function block diagram. Its tuning parameters live in a
 * nested property object shown in a property grid. Creating the element, either new or from a
 * snapshot, fills that object and allocates a native-sized instance buffer. CreateSnapshot reads
 * the values back out to save them. At build time BuildToProgram picks a builder by block type and
 * hands it this element, and GetValueToBuilder answers that builder's requests for each parameter
 * by name. The instance buffer is not serialized, so it is allocated again after deserialization
 * and then passed to the simulator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.TypeConverters;
using Jalmenex.ProgrammableRelay;
using Nevron.Dom;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Элемент ПИД-регулятора
	/// </summary>
	[Serializable]
	public sealed class PidRegElement : ElementBlock, IBuilderContract, IExclusiveElement
	{

		/// <summary>
		/// Static cache shared by every PID element and filled on first access. Each entry's
		/// position in the list is its variable slot index.
		/// </summary>
		[NonSerialized]
		private static List<string> _storeVariableFbNames;

		/// <summary>
		/// Blank entries keep later names at their slot positions. Slots 2, 10–12 and 21–31 are
		/// blank, so pv0 ends up at index 32 of 33 entries. Removing or inserting an entry shifts
		/// every name after it.
		/// </summary>
		public override List<string> StoreVariableFbNames => _storeVariableFbNames ?? (_storeVariableFbNames = new List<string>(new[]
		{
			Resources.String612,//Режим
			Resources.String624,//Тип выхода ПИД-регулятора
			string.Empty,
			Resources.String607,//kp
			Resources.String608,//ti
			Resources.String609,//td
			Resources.String625,//Порог отключения под напряжением
			Resources.String626,//Максимум
			Resources.String627,//Минимум
			Resources.PID_XnParameterName,//Xn
			string.Empty,
			string.Empty,
			string.Empty,
			Resources.PID_OutputTypeParameterName,//Тип выхода
			Resources.PID_TsmParameterName,//Тм
			Resources.PID_TimpParameterName,//Ti
			Resources.PID_YluftParameterName,//Yлюфт
			Resources.PorogSpParameterName,//Гистерезиса
			Resources.PID_ManualControl,//Управление в ручном режиме
			Resources.PID_cmdMoreParameterName,//Команда "Больше"
			Resources.PID_cmdLessParameterName,//Команда "Меньше"
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Resources.PID_Pv0ParameterName,//pv0
		}));

		[NonSerialized]
		private static List<string> _loadVariableFbNames;

		/// <summary>
		/// Same slot layout as the store list. The regulator output is at index 2, the negative,
		/// positive and current outputs are at 10–12, and the "more" and "less" outputs are at 21
		/// and 22, for 23 entries.
		/// </summary>
		public override List<string> LoadVariableFbNames => _loadVariableFbNames ?? (_loadVariableFbNames = new List<string>(new[]
		{
			string.Empty,
			string.Empty,
			Resources.String631,//Выход регулятора
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Resources.String628,//Отрицательный
			Resources.String629,//Положительный                                                                               
			Resources.String630,//Текущее знаечение на выходе
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Resources.PID_moreParameterName,
			Resources.PID_lessParameterName,
		}));

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public PidRegElement() { }

		/// <summary>
		/// Конструктор элемента ПИД-регулятора
		/// </summary>
		public PidRegElement(string title, FB typeFb) : base(title, FunctionalBlocksDirector.From<PidRegElement>(), new NPointF(),
			false, typeFb)
		{
			// The buffer size comes from the native library, so it matches what the simulated
			// regulator expects. BuildToProgram passes this buffer to the simulator.
			this._instanceMemory = new byte[Jalmenex.ProgrammableRelay.Native.GetSimulatePidRegInstanceSize()];
			this.descriptor = Resources.String606;
			// Creates the parameters with their default values. The parameterless constructor
			// leaves property unset, and CreateSnapshot and GetValueToBuilder cast it to
			// PropertyPid.
			this.property = new PropertyPid(this);
			this.groupName = Resources.String656;
		}

		/// <summary>
		/// Restores base block state from the innermost block snapshot and builds the parameters
		/// from the saved values. FromSnapshot must still call InitializeBySnapshot afterwards.
		/// </summary>
		private PidRegElement(PidRegElementSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot.PidElementSnapshot.ElementBlockSnapshot, buildDirector)
		{
			_instanceMemory = new byte[Jalmenex.ProgrammableRelay.Native.GetSimulatePidRegInstanceSize()];
			property = new PropertyPid(this, snapshot);
			groupName = Resources.String656;
		}

		internal static PidRegElement FromSnapshot(PidRegElementSnapshot snapshot)
		{
			var element = new PidRegElement(snapshot, FunctionalBlocksDirector.From<PidRegElement>());
			// Finishes restoring the element from the generic element snapshot nested two levels
			// inside. The second argument is passed as null here.
			element.InitializeBySnapshot(snapshot.PidElementSnapshot.ElementBlockSnapshot.ElementSnapshot, null);
			return element;
		}

		/// <summary>
		/// Splits the state into two parts. The generic PID snapshot holds Kp, Ti, Td, Power,
		/// PowerMin, PowerMax and Mode. The outer snapshot adds PorogSp, Tsm, Timp, Yluft, Pv0, Xn
		/// and the output type. The argument order must match what the PropertyPid snapshot
		/// constructor reads back, where Ti returns as KiValue and Td as KdValue.
		/// </summary>
		public PidRegElementSnapshot CreateSnapshot()
		{
			// Throws if property is not a PropertyPid, and a null property fails on the first
			// member access.
			var property = ((PropertyPid) this.property);
			var pidSnapshot = new PidElementSnapshot(CreateElementBlockSnapshot(), Convert.ToSingle(property.Kp.Value),
				Convert.ToSingle(property.Ti.Value), Convert.ToSingle(property.Td.Value), Convert.ToSingle(property.Power.Value),
				Convert.ToSingle(property.PowerMin.Value), Convert.ToSingle(property.PowerMax.Value), property.Mode);
			return new PidRegElementSnapshot(pidSnapshot,
				Convert.ToSingle(property.PorogSp.Value),
				Convert.ToSingle(property.Tsm.Value),
				Convert.ToSingle(property.Timp.Value),
				Convert.ToSingle(property.Yluft.Value),
				Convert.ToSingle(property.Pv0.Value),
				Convert.ToSingle(property.Xn.Value), property.OEtype);
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext sc)
		{
			// The buffer is marked NonSerialized, so it comes back null after deserialization. It
			// is rebuilt here so BuildToProgram has memory to hand to the simulator.
			_instanceMemory = new byte[Jalmenex.ProgrammableRelay.Native.GetSimulatePidRegInstanceSize()];
		}


		/// <summary>
		/// Runs the builder and simulator entries registered for this block type. The simulator
		/// block receives four arguments in this order: the builder, the simulator-mode flag, this
		/// element's instance buffer and the simulator time.
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var simulatorTime = compiler.GetSimulatorTime();
			// Passes this element to the builder, since GetValueToBuilder is how it supplies its
			// parameters.
			var builder = BuilderFactory.Builders[typeFB](program, this);
			Simulator.Methods.Blocks[typeFB](program, new object[] {builder, compiler.GetSimulatorModeEnabled(), _instanceMemory, simulatorTime});
		}

		public object GetValueToBuilder(string nameProperty, IProgram program)
		{
			var property = ((PropertyPid)this.property);
			// "Storages" is matched exactly and case-sensitively before the switch. Every other
			// name is compared after ToUpperInvariant, so "kp" and "Kp" both reach the KP case. A
			// null name skips this check and throws at ToUpperInvariant.
			if (string.Equals(nameProperty, "Storages"))
			{
				// Starts from the storage type declared for each variable of this block type, then
				// overrides the slots used by linked elements.
				var storagesTypes = FunctionalBlocks.GetBlock(typeFB).Variables.Select(item => item.StorageType)
					.ToArray();
				// Each linked store element's property is cast to the load-element property type
				// to read its IndexVariable.
				var fbFindList = GetLinkedElements().OfType<ElementStoreFB>()
					.Select(el => ((ElementLoadFB.PropertyElementLoadFB) el.Property)).ToList();
				foreach (var loadProperty in fbFindList)
				{
					// A negative index means the linked element has no variable slot assigned.
					// Compilation then stops with an error that points at that element.
					if (loadProperty.IndexVariable < 0)
						throw new CompilerException(Resources.String96, new INNode[] { loadProperty.ParentElement });
					// Example: a linked element with IndexVariable 21 sets storagesTypes[21] to
					// Bit, and the slots of elements that are not linked keep their declared
					// types.
					storagesTypes[loadProperty.IndexVariable] = StorageType.Bit;
				}
				return storagesTypes;
			}
			switch (nameProperty.ToUpperInvariant())
			{
				case "MODE":
					// Sent as a flag: true only for Cooler, and any other mode gives false.
					return property.Mode == PidMode.Cooler;
				case "KP":
					return Convert.ToSingle(property.Kp.Value);
				case "TI":
					return Convert.ToSingle(property.Ti.Value);
				case "TD":
					return Convert.ToSingle(property.Td.Value);
				case "POROGSP":
					return Convert.ToSingle(property.PorogSp.Value);
				case "OETYPE":
					// Also a flag: true only for ValveDiscrete, and Power or any other output type
					// gives false.
					return property.OEtype == DomainLayer.SchemeModels.Elements.Pid.OutputType.ValveDiscrete;
				case "POWER_DEF":
					return Convert.ToSingle(property.Power.Value);
				case "PMAX":
					return Convert.ToSingle(property.PowerMax.Value);
				case "PMIN":
					return Convert.ToSingle(property.PowerMin.Value);
				case "TSM":
					return Convert.ToSingle(property.Tsm.Value);
				case "TIMP":
					return Convert.ToSingle(property.Timp.Value);
				case "YLUFT":
					return Convert.ToSingle(property.Yluft.Value);
				case "PV0":
					return Convert.ToSingle(property.Pv0.Value);
				case "XN":
					return Convert.ToSingle(property.Xn.Value);
				default:
					// Any name not listed here fails with NotSupportedException, with the name
					// formatted into the message.
					throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
			}

		}


		/// <summary>
		/// Класс описывает свойства элемента ПИД-регулятора
		/// </summary>
		[Serializable]
		private sealed class PropertyPid : Element.PropertyElement
		{

			/// <summary>
			/// Each numeric parameter is a ValuePropertyEx. Both constructors create every one of
			/// them, and Clone copies each of them individually.
			/// </summary>
			private ValuePropertyEx _kpValue;

			private ValuePropertyEx _tiValue;

			private ValuePropertyEx _tdValue;

			private ValuePropertyEx _porogSpValue;

			private ValuePropertyEx _powerValue;

			/// <summary>
			/// Mode and the output type are plain enums. A new element gets their default values,
			/// and a restored one gets the saved values.
			/// </summary>
			private PidMode _modeValue;

			private DomainLayer.SchemeModels.Elements.Pid.OutputType _oEtype;

			private ValuePropertyEx _powerMax;

			private ValuePropertyEx _powerMin;

			private ValuePropertyEx _tsmValue;

			private ValuePropertyEx _timpValue;

			private ValuePropertyEx _yluftValue;

			private ValuePropertyEx _pv0Value;

			private ValuePropertyEx _xnValue;

			/// <summary>
			/// Режим функционирование ПИД-регулятора(нагрев или охлаждение)
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String612")]
			[MyDescription("PID_ModeParameterDescription")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			public PidMode Mode
			{
				get => this._modeValue;
                set => this._modeValue = value;
            }

			/// <summary>
			/// PropertyGrid and the designer call a ShouldSerialize&lt;Name&gt; method to decide
			/// whether a property differs from its default. Returning false makes the grid treat
			/// Mode as unchanged and keeps the designer from persisting it. The same pattern
			/// repeats for every property below.
			/// </summary>
			private bool ShouldSerializeMode()
			{
				return false;
			}

			/// <summary>
			/// Пропорциональный коэффициент ПИД-регулятора, С
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String607")]
			[MyDescription("String634")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Kp
			{
				get => this._kpValue;
                set => this._kpValue = value;
            }

			private bool ShouldSerializeKp()
			{
				return false;
			}

			/// <summary>
			/// Интегральный коэффициент ПИД-регулятора
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String608")]
			[MyDescription("String635")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Ti
			{
				get => this._tiValue;
                set => this._tiValue = value;
            }

			private bool ShouldSerializeTi()
			{
				return false;
			}

			/// <summary>
			/// Дифференциальный коэффициент ПИД-регулятора
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("String609")]
			[MyDescription("String636")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Td
			{
				get => this._tdValue;
                set => this._tdValue = value;
            }

			private bool ShouldSerializeTd()
			{
				return false;
			}

			/// <summary>
			/// Пороговое значение под напряжение
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("PorogSpParameterName")]
			[MyDescription("PorogSpParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx PorogSp
			{
				get => this._porogSpValue;
                set => this._porogSpValue = value;
            }

			private bool ShouldSerializePorogSp()
			{
				return false;
			}

			/// <summary>
			/// Xn
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("PID_XnParameterName")]
			[MyDescription("PID_XnParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Xn
			{
				get => this._xnValue;
                set => this._xnValue = value;
            }

			private bool ShouldSerializeXn()
			{
				return false;
			}

			/// <summary>
			/// Начальное значение процесса
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("PID_Pv0ParameterName")]
			[MyDescription("PID_Pv0ParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValuePropertyEx Pv0
			{
				get => this._pv0Value;
                set => this._pv0Value = value;
            }

			private bool ShouldSerializePv0()
			{
				return false;
			}

			/// <summary>
			/// Вид выхода ПИД-регулятора
			/// </summary>
			[MyCategory("CommonParametersCategory")]
			[MyDisplayName("PID_OutputTypeParameterName")]
			[MyDescription("PID_OEtypeParameterDescription")]
			[TypeConverter(typeof(EnumTypeStandartValuesConverter))]
			[RefreshProperties(RefreshProperties.All)]
			public DomainLayer.SchemeModels.Elements.Pid.OutputType OEtype
			{
				get => this._oEtype;
                set => this._oEtype = value;
            }

			private bool ShouldSerializeOEtype()
			{
				return false;
			}

			/// <summary>
			/// Выходное значение мощности, %
			/// </summary>
			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String610")]
			[MyDescription("String611")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty="OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.Power)]
			public ValuePropertyEx Power
			{
				get => this._powerValue;
                set => this._powerValue = value;
            }

			private bool ShouldSerializePower()
			{
				return false;
			}

			/// <summary>
			/// Минимальное значение мощности,%
			/// </summary>
			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String627")]
			[MyDescription("String632")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.Power)]
			public ValuePropertyEx PowerMin
			{
				get => this._powerMin;
                set => this._powerMin = value;
            }

			private bool ShouldSerializePowerMin()
			{
				return false;
			}

			/// <summary>
			/// Максимальное значение мощности, %
			/// </summary>
			[MyCategory("PID_PowerCategoryName")]
			[MyDisplayName("String626")]
			[MyDescription("String633")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.Power)]
			public ValuePropertyEx PowerMax
			{
				get => this._powerMax;
                set => this._powerMax = value;
            }

			private bool ShouldSerializePowerMax()
			{
				return false;
			}

			/// <summary>
			/// Тм
			/// </summary>
			[MyCategory("PID_RegCategoryName")]
			[MyDisplayName("PID_TsmParameterName")]
			[MyDescription("PID_TsmParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.Power,IsNegative = true)]
			public ValuePropertyEx Tsm
			{
				get => this._tsmValue;
                set => this._tsmValue = value;
            }

			private bool ShouldSerializeTsm()
			{
				return false;
			}

			/// <summary>
			/// Ti
			/// </summary>
			[MyCategory("PID_RegCategoryName")]
			[MyDisplayName("PID_TimpParameterName")]
			[MyDescription("PID_TimpParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.ValveDiscrete)]
			public ValuePropertyEx Timp
			{
				get => this._timpValue;
                set => this._timpValue = value;
            }

			private bool ShouldSerializeTimp()
			{
				return false;
			}

			/// <summary>
			/// Yлюфт
			/// </summary>
			[MyCategory("PID_RegCategoryName")]
			[MyDisplayName("PID_YluftParameterName")]
			[MyDescription("PID_YluftParameterDescription")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[DependentBrowsable(NameProperty = "OEtype", Value = DomainLayer.SchemeModels.Elements.Pid.OutputType.ValveDiscrete)]

			public ValuePropertyEx Yluft
			{
				get => this._yluftValue;
                set => this._yluftValue = value;
            }
			
			private bool ShouldSerializeYluft()
			{
				return false;
			}

			/// <summary>
			/// Конструктор по умолчанию
			/// </summary>
			public PropertyPid()
			{

			}

			/// <summary>
			/// Конструктор класса, который описывает свойства элемента ПИД-регулятора
			/// </summary>
			internal PropertyPid(Element element) : base(element)
			{
				// Each call takes three numbers. The snapshot constructor replaces only the first
				// with a saved value and keeps the other two. Kp is the one exception, getting
				// 100000 instead of 9999 as its third argument when restored.
				_kpValue = new ValuePropertyEx(10f, 0f, 9999f);
				_tiValue = new ValuePropertyEx(10f, 0f, 4000f);
				_tdValue = new ValuePropertyEx(0f, 0f, 4000f);
				_porogSpValue = new ValuePropertyEx(0f, 0f, 9999f);
				_powerValue = new ValuePropertyEx(0f, -9999f, 9999f);
				_powerMax = new ValuePropertyEx(100f, -9999f, 9999f);
				_powerMin = new ValuePropertyEx(0f, -9999f, 9999f);
				_tsmValue = new ValuePropertyEx(100f, 5f, 999f);
				_timpValue = new ValuePropertyEx(1f, 0.001f, 100f);
				_yluftValue = new ValuePropertyEx(0f, 0f, 10f);
				_pv0Value = new ValuePropertyEx(20f, -9999f, 9999f);
				_xnValue = new ValuePropertyEx(0f, 0f, 9999f);
			}

			/// <summary>
			/// Конструктор класса, который описывает свойства элемента ПИД-регулятора по переданному состоянию
			/// </summary>
			internal PropertyPid(Element element, PidRegElementSnapshot elementSnapshot) : base(element, elementSnapshot.PidElementSnapshot.ElementBlockSnapshot.ElementSnapshot)
			{
				// The enums are copied straight from the snapshot. The generic PID snapshot's
				// KiValue and KdValue feed Ti and Td, mirroring CreateSnapshot.
				_modeValue = elementSnapshot.PidElementSnapshot.Mode;
				_oEtype = elementSnapshot.OutputType;
				_kpValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KpValue, 0f, 100000f);
				_tiValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KiValue, 0f, 4000f);
				_tdValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.KdValue, 0f, 4000f);
				_porogSpValue = new ValuePropertyEx(elementSnapshot.PorogSpValue, 0f, 9999f);
				_powerValue = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerValue, -9999f, 9999f);
				_powerMax = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerMax, -9999f, 9999f);
				_powerMin = new ValuePropertyEx(elementSnapshot.PidElementSnapshot.PowerMin, -9999f, 9999f);
				_tsmValue = new ValuePropertyEx(elementSnapshot.TsmValue, 5f, 999f);
				_timpValue = new ValuePropertyEx(elementSnapshot.TimpValue, 0.001f, 100f);
				_yluftValue = new ValuePropertyEx(elementSnapshot.YluftValue, 0f, 10f);
				_pv0Value = new ValuePropertyEx(elementSnapshot.Pv0, -9999f, 9999f);
				_xnValue = new ValuePropertyEx(elementSnapshot.Xn, 0f, 9999f);
			}

			public override object Clone()
			{
				// After the base clone, each ValuePropertyEx is cloned separately. This way,
				// editing a parameter on the copy does not change the original element.
				var clone = (PropertyPid)base.Clone();
				clone._kpValue = (ValuePropertyEx)_kpValue.Clone();
				clone._tiValue = (ValuePropertyEx)_tiValue.Clone();
				clone._tdValue = (ValuePropertyEx)_tdValue.Clone();
				clone._porogSpValue = (ValuePropertyEx)_porogSpValue.Clone();
				clone._powerValue = (ValuePropertyEx)_powerValue.Clone();
				clone._powerMax = (ValuePropertyEx)_powerMax.Clone();
				clone._powerMin = (ValuePropertyEx)_powerMin.Clone();
				clone._tsmValue = (ValuePropertyEx)_tsmValue.Clone();
				clone._timpValue = (ValuePropertyEx)_timpValue.Clone();
				clone._yluftValue = (ValuePropertyEx)_yluftValue.Clone();
				clone._pv0Value = (ValuePropertyEx)_pv0Value.Clone();
				clone._xnValue = (ValuePropertyEx)_xnValue.Clone();
				return clone;
			}

		}

		/// <summary>
		/// Exposes the block type as its underlying integer value.
		/// </summary>
		public int IdFB => (int)this.typeFB;

		[NonSerialized] 
		private byte[] _instanceMemory;

		/// <summary>
		/// Reports whether the target device supports this element, and sets error only when it
		/// does not.
		/// </summary>
		public bool CheckCompatibility(DeviceDescription description, out string error)
		{
			error = null;
			// A null description accepts any element. Otherwise the element is compatible when
			// some listed item equals this element under this element's Equals.
			if (description == null || description.listElements.Exists((ItemElements item) => Equals(item)))
				return true;
			// The message depends on Parent: String324 is used when Parent is set and String325
			// when it is null. Both are formatted with the element's title.
			error = this.Parent != null
				? string.Format(Resources.String324, this.Title)
				: string.Format(Resources.String325, this.Title);
			return false;
		}
	}
}
