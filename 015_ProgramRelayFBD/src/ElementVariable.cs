using System;
using Nevron.GraphicsCore;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Чтение переменной. Анализ схемы ставит такие блоки без фигуры для временных переменных
    /// программы: чтение (LOAD) и запись (STORE) переменной с заданным номером.
    /// </summary>
    [Serializable]
    public partial class ElementVariable : Element
    {
        private readonly int _indexVariable = -1;
        private readonly PortDataType _portDataType;

        protected ElementVariable()
        {
        }

        /// <summary>
        /// Блок временной переменной программы с номером indexVariable.
        /// </summary>
        public ElementVariable(int indexVariable, PortDataType portDataType, FB typeFB)
            : base(string.Empty, null, new NPointF(0f, 0f), false, typeFB)
        {
            _indexVariable = indexVariable;
            _portDataType = portDataType;
        }

        /// <summary>
        /// Номер временной переменной программы.
        /// </summary>
        public int IndexVariable => _indexVariable;

        /// <summary>
        /// Тип данных временной переменной.
        /// </summary>
        public PortDataType PortDataType => _portDataType;

        /// <summary>
        /// Признак, что записанное значение снимается со стека; иначе после записи оно остаётся на
        /// стеке для следующих блоков.
        /// </summary>
        public bool IsNotDuplicateStackValue { get; set; }

        /// <summary>
        /// Обозначение блока: имя переменной, которую он читает.
        /// </summary>
        public override string ToString() => title;

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var built = false;
            BuildDiagramVariable(program, compiler, context, ref built);
            if (built)
                return;

            var variable = program.GetVariable(_indexVariable) ?? CreateTemporaryVariable(program);
            if (typeFB == FB.STORE)
            {
                Build(program, compiler, context, variable, FB.STORE);
                if (!IsNotDuplicateStackValue)
                    Build(program, compiler, context, variable, FB.LOAD);
                return;
            }

            Build(program, compiler, context, variable, FB.LOAD);
        }

        /// <summary>
        /// Код блока переменной схемы: чтение переменной, которую выбрал пользователь.
        /// </summary>
        partial void BuildDiagramVariable(ProgramCode program, ICompiler compiler, ISynchronizationContext context, ref bool built);

        private static void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context, BaseVariable variable, FB block)
        {
            ConstantElement<int>.Create(block, variable.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[block].Invoke(program, new object[] { variable });
        }

        private BaseVariable CreateTemporaryVariable(ProgramCode program)
        {
            if (_portDataType == null)
                throw new CompilerException(Resources.VariableNotFound, ClassError.InternalCompilerError);
            if (_portDataType is ArrayPortDataType arrayPortDataType)
                return program.CreateArrayVariable(_indexVariable, arrayPortDataType.ArrayType);
            return program.CreateVariable(_indexVariable, _portDataType.DataType);
        }
    }
}
