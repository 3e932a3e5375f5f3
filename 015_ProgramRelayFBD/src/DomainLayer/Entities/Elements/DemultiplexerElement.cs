/*
 * Emits debug-program code for one demultiplexer input. It takes a debug storage variable of the
 * type given at construction and builds constant elements, stack pushes and stack pops in a fixed
 * order. It then returns that variable to the caller. The variable index is taken from the program
 * on the first call and cached, so later calls on the same instance reuse that index.
 * GenerateConverterIntToBit adds a mask step built from 2 raised to the input index.
 */
using System;
using System.Collections.Generic;
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Series200;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements
{
   /// <summary>
   /// Объект алгоритма отладки ОЛ - Демультиплексор.
   /// </summary>
   internal sealed class DemultiplexerElement
   {
      private readonly VariableType _inputVariableType;
      /// <summary>
      /// -1 means no index has been taken from the program yet; the first GenerateVariable call
      /// replaces it, and every later call on this instance reuses that index.
      /// </summary>
      private Int32 _indexVariable = -1;

      public DemultiplexerElement(VariableType inputVariableType)
      {
         _inputVariableType = inputVariableType;
      }

      public BaseVariable GenerateVariable(Int32 inputIndex, ProgramCode program, ICompiler containerErrors, ISynchronizationContext synchronization)
      {
         var formatDataId = program.GetInput(inputIndex);
         var stack = program.Stack;

         if (_indexVariable == -1)
            _indexVariable = program.GetNextIndexVariable();

         // The variable is requested with the cached index, the type fixed at construction and
         // debug storage, so each call on this instance asks for the variable at the same index.
         var newInputVariable = program.GetVariable(_indexVariable, _inputVariableType, Jalmenex.ProgrammableRelay.StorageType.Debug);

         // Переменная с индексом в формате данных 12
         ConstantElement<Int32>.Create(12, newInputVariable.Id).Build(program, containerErrors, synchronization);

         program.PushStackValue(new Byte[0], () => "LOAD");

         //номер байта,который требуется считать в формате данных
         GenerateConverterIntToBit(inputIndex, program, containerErrors, synchronization);

         // Переменная с индексом в формате данных 13
         ConstantElement<Int32>.Create(13, formatDataId).Build(program, containerErrors, synchronization);

         // The program's stack is popped once after the LOAD push and the steps between; moving
         // this pop or any push changes the emitted sequence.
         stack.Pop();

         return newInputVariable;
      }

      /// <summary>
      /// The factor is used as an exponent: for input index 3 the constant built below is 2^3 = 8,
      /// cast from double to Int32.
      /// </summary>
      private static void GenerateConverterIntToBit(Int32 factor, ProgramCode program, ICompiler containerErrors, ISynchronizationContext synchronization)
      {
         // Расчете "2^line" - константа с результатом
         ConstantElement<Int32>.Create(30, (Int32)Math.Pow(2, factor)).Build(program, containerErrors, synchronization);
         // Загружаем "2^line" в стэк
         program.PushStackValue(new Byte[0], () => "STACK_LOAD" + factor);
         // Two stack cells are popped after the STACK_LOAD push and one after the AND push; these
         // pops belong with their pushes and must move with them.
         program.PopStackCell();
         program.PopStackCell();
         // Выполняем "побитовый И" со значением в стэке  
         ConstantElement<Object>.Create(5, null).Build(program, containerErrors, synchronization);
         program.PushStackValue(new Byte[0], () => "AND");
         program.PopStackCell();
         // Переводим значение в бит
         ConstantElement<Object>.Create(9, null).Build(program, containerErrors, synchronization);
         program.PushStackValue(new Byte[0], () => "TO_BIT");
      }
   }
}
