/*
 * An abstract counter block and three concrete counters: CT, CTN and CTU. They differ by FB code,
 * descriptor resource and snapshot type. The base keeps the setpoint N (0..65535, default 10) and
 * a retain flag in PropertyCounter. It compiles every counter the same way: get the block
 * instance, push N as an int constant, run the simulator method with the instance id, then append
 * the instance to the code. CT and CTN share a snapshot with N and the retain flag. CTU stores
 * only N and swaps in a property subclass that hides the retain flag and constructs it false.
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
    /// Счётчик импульсов с уставкой N.
    /// </summary>
    [Serializable]
    public abstract class ElementCounter : ElementBlock, IBuilderContract, IValueElementCounter
    {
        protected ElementCounter() { }

        protected ElementCounter(string title, ElementBaseDirector buildDirector, FB typeFB, string descriptor)
            : base(title, buildDirector, new NPointF(), false, typeFB)
        {
            // New counters start with N = 10 and retain off, and are placed in the counter group.
            this.descriptor = descriptor;
            groupName = Resources.String100;
            property = new PropertyCounter(this, 10f, false);
        }

        protected ElementCounter(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector, float finalValue, bool isUseRetain)
            : base(snapshot, buildDirector)
        {
            groupName = Resources.String100;
            // The snapshot constructor takes N and the retain flag from the caller, because each
            // concrete snapshot type stores them itself.
            property = new PropertyCounter(this, snapshot.ElementSnapshot, finalValue, isUseRetain);
        }

        /// <summary>
        /// The cast throws InvalidCastException if property is not a PropertyCounter.
        /// PropertyCounterCtu derives from it, so CTU passes.
        /// </summary>
        internal PropertyCounter CounterProperty => (PropertyCounter)property;

        /// <summary>
        /// Уставка счётчика N.
        /// </summary>
        public ValueProperty Count
        {
            get => CounterProperty.FinalValue;
            // The setter casts to ValuePropertyEx. A plain ValueProperty of another type throws
            // InvalidCastException.
            set => CounterProperty.FinalValue = (ValuePropertyEx)value;
        }

        /// <summary>
        /// Сначала входы блока, затем уставка N; выход Q остаётся в стеке.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The instance is fetched first because its id is passed to the simulator method and
            // the instance itself is appended last.
            var instance = program.GetBlockInstanceForElement(this, typeFB);
            // A fractional N is rounded by Convert.ToInt32 to the nearest even integer, so 10.5
            // gives 10 and 11.5 gives 12.
            BuildConstant(program, Convert.ToInt32(CounterProperty.FinalValue.Value));
            Methods.Blocks[typeFB].Invoke(program, new object[] { instance.InstanceId });
            program.AddFunctionalBlockToCode(instance);
        }

        public object GetValueToBuilder(string nameProperty, IProgram program)
        {
            // Every property name is rejected here with NotSupportedException, whatever the
            // program.
            throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
        }

        /// <summary>
        /// The numeric value of this counter's FB code.
        /// </summary>
        public int IdFB => (int)typeFB;

        [Serializable]
        internal class PropertyCounter : PropertyElement
        {
            private ValuePropertyEx _finalValue;
            private bool _isUseRetain;

            public PropertyCounter() { }

            internal PropertyCounter(Element element, float finalValue, bool isUseRetain) : base(element)
            {
                // The bounds 0..65535 are the range of an unsigned 16-bit number. They are applied
                // the same way in both constructors.
                _finalValue = new ValuePropertyEx(finalValue, 0f, 65535f);
                _isUseRetain = isUseRetain;
            }

            internal PropertyCounter(Element element, ElementSnapshot snapshot, float finalValue, bool isUseRetain)
                : base(element, snapshot)
            {
                _finalValue = new ValuePropertyEx(finalValue, 0f, 65535f);
                _isUseRetain = isUseRetain;
            }

            [MyCategory("String55")]
            [MyDisplayName("String74")]
            [TypeConverter(typeof(ValueTypeConverter))]
            public ValuePropertyEx FinalValue
            {
                get => _finalValue;
                set => _finalValue = value;
            }

            /// <summary>
            /// Счёт сохраняется при выключении питания.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String102")]
            public virtual bool IsUseRetain
            {
                get => _isUseRetain;
                set
                {
                    _isUseRetain = value;
                    OnPropertyChanged(nameof(IsUseRetain));
                }
            }

            /// <summary>
            /// Only _finalValue needs its own copy here, since _isUseRetain is a bool value.
            /// </summary>
            public override object Clone()
            {
                var clone = (PropertyCounter)base.Clone();
                clone._finalValue = (ValuePropertyEx)_finalValue.Clone();
                return clone;
            }
        }
    }

    /// <summary>
    /// Счётчик: по фронту входа C считает до N; на N включает выход Q, следующий фронт
    /// начинает счёт заново.
    /// </summary>
    [Serializable]
    public sealed class ElementCounterCT : ElementCounter
    {
        public ElementCounterCT() { }

        public ElementCounterCT(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.CT, Resources.String103)
        {
        }

        /// <summary>
        /// N and the retain flag come from the CT-family snapshot and are handed to the base.
        /// </summary>
        private ElementCounterCT(ElementCounterCtSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector, snapshot.FinalValue, snapshot.IsUseRetain)
        {
        }

        internal static ElementCounterCT FromSnapshot(ElementCounterCtSnapshot snapshot)
        {
            var element = new ElementCounterCT(snapshot, FunctionalBlocksDirector.From<ElementCounterCT>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementCounterCtSnapshot CreateSnapshot() => new ElementCounterCtSnapshot(CreateElementBlockSnapshot(),
            CounterProperty.IsUseRetain, Convert.ToSingle(CounterProperty.FinalValue.Value));
    }

    /// <summary>
    /// Реверсивный счётчик: фронт U прибавляет, фронт D отнимает единицу в пределах от 0 до N,
    /// R сбрасывает; выход Q - текущий счёт.
    /// </summary>
    [Serializable]
    public sealed class ElementCounterCTN : ElementCounter
    {
        public ElementCounterCTN() { }

        public ElementCounterCTN(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.CTN, Resources.String104)
        {
        }

        private ElementCounterCTN(ElementCounterCtSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector, snapshot.FinalValue, snapshot.IsUseRetain)
        {
        }

        internal static ElementCounterCTN FromSnapshot(ElementCounterCtSnapshot snapshot)
        {
            var element = new ElementCounterCTN(snapshot, FunctionalBlocksDirector.From<ElementCounterCTN>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementCounterCtSnapshot CreateSnapshot() => new ElementCounterCtSnapshot(CreateElementBlockSnapshot(),
            CounterProperty.IsUseRetain, Convert.ToSingle(CounterProperty.FinalValue.Value));
    }

    /// <summary>
    /// Счётчик на увеличение: фронт C прибавляет единицу до N, R сбрасывает; выход Q включён, пока
    /// счёт не меньше N.
    /// </summary>
    [Serializable]
    public sealed class ElementCounterCTU : ElementCounter
    {
        public ElementCounterCTU() { }

        public ElementCounterCTU(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, FB.CTU, Resources.String105)
        {
            // This replaces the PropertyCounter the base constructor just created, so the CTU's
            // property has its retain flag hidden.
            property = new PropertyCounterCtu(this, 10f);
        }

        private ElementCounterCTU(ElementCounterCtuSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementBlockSnapshot, buildDirector, snapshot.FinalValue, false)
        {
            // This replaces the base's property with the CTU variant, built from the same
            // ElementSnapshot and N. The retain flag passed to the base is false.
            property = new PropertyCounterCtu(this, snapshot.ElementBlockSnapshot.ElementSnapshot, snapshot.FinalValue);
        }

        internal static ElementCounterCTU FromSnapshot(ElementCounterCtuSnapshot snapshot)
        {
            var element = new ElementCounterCTU(snapshot, FunctionalBlocksDirector.From<ElementCounterCTU>());
            element.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot);
            return element;
        }

        public ElementCounterCtuSnapshot CreateSnapshot() => new ElementCounterCtuSnapshot(CreateElementBlockSnapshot(),
            Convert.ToSingle(CounterProperty.FinalValue.Value));

        /// <summary>
        /// У этого счётчика сохранения счёта нет.
        /// </summary>
        [Serializable]
        private sealed class PropertyCounterCtu : PropertyCounter
        {
            public PropertyCounterCtu() { }

            internal PropertyCounterCtu(Element element, float finalValue) : base(element, finalValue, false) { }

            internal PropertyCounterCtu(Element element, ElementSnapshot snapshot, float finalValue)
                : base(element, snapshot, finalValue, false) { }

            [Browsable(false)]
            public override bool IsUseRetain
            {
                get => base.IsUseRetain;
                set => base.IsUseRetain = value;
            }
        }
    }
}
