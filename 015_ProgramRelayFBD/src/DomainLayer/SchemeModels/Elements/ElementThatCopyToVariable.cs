using System;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Служебный блок, который копирует значение одной переменной программы в другую блоком
    /// "Копирование". Переменные задаются самими переменными программы или их описателями, тогда
    /// они находятся при сборке. Блок, созданный через <see cref="AsNotSimulated(BaseVariable, BaseVariable)"/>,
    /// попадает только в код программы: в симуляторе он ничего не делает.
    /// </summary>
    [Serializable]
    internal sealed class ElementThatCopyToVariable : Element
    {
        private readonly BaseVariable _sourceVariable;
        private readonly BaseVariable _destinationVariable;
        private readonly IVariableDescriptor _sourceDescriptor;
        private readonly IVariableDescriptor _destinationDescriptor;
        private readonly bool _isSimulated;

        public ElementThatCopyToVariable(BaseVariable sourceVariable, BaseVariable destinationVariable)
            : this(sourceVariable, destinationVariable, true)
        {
        }

        private ElementThatCopyToVariable(BaseVariable sourceVariable, BaseVariable destinationVariable, bool isSimulated)
        {
            _sourceVariable = sourceVariable ?? throw new ArgumentNullException(nameof(sourceVariable));
            _destinationVariable = destinationVariable ?? throw new ArgumentNullException(nameof(destinationVariable));
            _isSimulated = isSimulated;
        }

        private ElementThatCopyToVariable(IVariableDescriptor sourceDescriptor, IVariableDescriptor destinationDescriptor)
        {
            _sourceDescriptor = sourceDescriptor ?? throw new ArgumentNullException(nameof(sourceDescriptor));
            _destinationDescriptor = destinationDescriptor ?? throw new ArgumentNullException(nameof(destinationDescriptor));
        }

        /// <summary>
        /// Копирование, которого нет в симуляторе.
        /// </summary>
        public static ElementThatCopyToVariable AsNotSimulated(BaseVariable sourceVariable, BaseVariable destinationVariable)
        {
            return new ElementThatCopyToVariable(sourceVariable, destinationVariable, false);
        }

        /// <summary>
        /// Копирование между переменными описателей, которого нет в симуляторе.
        /// </summary>
        public static ElementThatCopyToVariable AsNotSimulated(IVariableDescriptor sourceDescriptor, IVariableDescriptor destinationDescriptor)
        {
            return new ElementThatCopyToVariable(sourceDescriptor, destinationDescriptor);
        }

        protected override void BuildToProgram(ProgramCode program, Jalmenex.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            // соблюдаем порядок входов блока "Копирование":
            // 0 - LoadNum  разрешение обработки блока
            // 1 - Src      адрес переменной источника
            var source = _sourceVariable ?? _sourceDescriptor.GetVariable(program)
                ?? throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);
            ConstantElement<int>.Create(FB.LoadConst_Int, source.Id).Build(program, compiler, context);
            if (_isSimulated)
            {
                Simulator.Methods.Blocks[FB.LoadConst_Int].Invoke(program, new object[] { source });
            }

            // 0 - Dst      адрес переменной назначения
            // 1 - Store    запись переменной назначения
            var destination = _destinationVariable ?? _destinationDescriptor.GetVariable(program)
                ?? throw new CompilerException(Properties.Resources.VariableNotFound, ClassError.Error);
            ConstantElement<int>.Create(FB.GetLocalAddress, destination.Id).Build(program, compiler, context);
            if (_isSimulated)
            {
                Simulator.Methods.Blocks[FB.GetLocalAddress].Invoke(program, new object[] { destination });
            }
        }

        public override string ToString()
        {
            return $"COPY from \"{(object)_sourceVariable ?? _sourceDescriptor}\" to \"{(object)_destinationVariable ?? _destinationDescriptor}\"";
        }
    }
}
