using System;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements
{
   /// <summary>
   /// Объект алгоритма - Мультиплексор: собирает значения выходов, которые устройство принимает
   /// одним параметром контейнера, в биты одной переменной.
   /// </summary>
   internal sealed class MultiplexerElement
   {
      private readonly VariableType _outputVariableType;
      /// <summary>
      /// -1 means the packed variable has not been created yet; the first GenerateVariable call
      /// creates it and later calls reuse it.
      /// </summary>
      private int _indexVariable = -1;

      public MultiplexerElement(VariableType outputVariableType)
      {
         _outputVariableType = outputVariableType;
      }

      /// <summary>
      /// Код, который записывает значение переменной выхода в бит <paramref name="bitNumber"/>
      /// переменной мультиплексора.
      /// </summary>
      public void GenerateVariable(BaseVariable outputVariable, int bitNumber, ProgramCode program, ICompiler compiler, ISynchronizationContext synchronization)
      {
         BaseVariable packedVariable;
         if (_indexVariable == -1)
         {
            _indexVariable = program.GetNextIndexVariable();
            packedVariable = program.CreateVariable(_indexVariable, _outputVariableType);
         }
         else
         {
            packedVariable = program.GetVariable(_indexVariable);
         }

         // value, bit, bit number -> PUTBIT -> value with the bit set or cleared.
         ConstantElement<int>.Create(FB.LOAD, packedVariable.Id).Build(program, compiler, synchronization);
         Simulator.Methods.Blocks[FB.LOAD].Invoke(program, new object[] { packedVariable });
         ConstantElement<int>.Create(FB.LOAD, outputVariable.Id).Build(program, compiler, synchronization);
         Simulator.Methods.Blocks[FB.LOAD].Invoke(program, new object[] { outputVariable });
         ConstantElement<int>.Create(FB.Const, bitNumber).Build(program, compiler, synchronization);
         Simulator.Methods.Blocks[FB.Const].Invoke(program, new object[] { bitNumber });
         ConstantElement<object>.Create(FB.PUTBIT, null).Build(program, compiler, synchronization);
         Simulator.Methods.Blocks[FB.PUTBIT].Invoke(program, null);
         ConstantElement<int>.Create(FB.STORE, packedVariable.Id).Build(program, compiler, synchronization);
         Simulator.Methods.Blocks[FB.STORE].Invoke(program, new object[] { packedVariable });
      }

      public BaseVariable GetOutputVariable(ProgramCode program)
      {
         // GenerateVariable must have run at least once before the packed variable can be read.
         if (_indexVariable < 0)
         {
            throw new CompilerException(Resources.OutputBitMaskVariableNotCreated);
         }

         return program.GetVariable(_indexVariable);
      }
   }
}
