/*
 * Emits the code that calls a compiled ST function from a scheme element and keeps the simulated
 * program stack in step with that code. Build reserves stack cells for the result, copies the
 * arguments, sets the result cells to null, emits the call, accounts for the callee's stack use
 * and exits the frame. AnalyzeWithoutStackChanging emits only the call and the depth accounting.
 * Both methods first check that the device supports ST, that the function is still in the library,
 * that it has a compiled network and that the element's modification id matches the library's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using Simulator;
using Methods = Simulator.Methods;

// ReSharper disable once IdentifierTypo
#nullable enable

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class BuildFunctionElementService : IBuildFunctionElementService
    {
        public BuildFunctionElementService(IFunctionRepository codeElementRepository)
        {
            _functionRepo = codeElementRepository;
            _imitateStackUsage = new ImitateStackUsageService();
        }

        /// <summary>
        /// Stops with an exception if any check fails, so nothing is emitted for a missing,
        /// uncompiled or changed function.
        /// </summary>
        public void Build(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            if (!StSupportedSpecification.Instance.IsSatisfied(program.Generator.DeviceDescription))
                throw new NotSupportedException();

            var function = _functionRepo.LoadByUniqueId(element.FunctionUId)
                ?? throw new ComponentWasRemovedFromLibraryException(
                    Properties.Resources.DetectedElementThatIsNotInLibrary,
                    element);
            var compiledFunction = compiledFunctionRepo.LoadByCalledProgramElement(element.FunctionUId)
                ?? throw new CompilerException(
                    Properties.Resources.ST_FunctionWithError,
                    element);

            // The element is marked obsolete before the exception is thrown, so the mismatch stays
            // recorded on it.
            if (function.ApiModificationId != element.LastModificationId)
            {
                element.MarkAsObsolete();
                throw new CompilerException(
                    Properties.Resources.ST_FunctionWasModifed,
                    element);
            }

            var stackCellsCountForResult = GetStackCellsCountForResult(function.Output);
            // Reserves the result cells before the inputs are counted and copied, so the result
            // cells come before the copied arguments.
            AllocateForResultStackCell();
            var stackCellsCountForInputs = GetStackCellsCountForInputs(function.GetInputs());

            // After each emitted block, the matching Methods.Blocks entry is invoked with the same
            // arguments.
            StackToStackBuilder.Build(program, stackCellsCountForResult, 0, stackCellsCountForInputs,
                program.Generator.DeviceDescription.Architecture.InstructionSize);
            Methods.Blocks[FB.Copy].Invoke(program, stackCellsCountForResult, 0, stackCellsCountForInputs);
            // The result cells are filled with null after the copy, and their indices follow the
            // input cells.
            InitializeResultStackCellToNull(program, stackCellsCountForInputs, stackCellsCountForResult);

            program.AddFunctionalBlockToCode(FB.Call);
            // The compiled network index goes into the high part of the label, with 0 as the
            // second field; Convert.ToUInt16 throws OverflowException if the index does not fit in
            // 16 bits.
            var combinedNumbers = new FbLabelData(Convert.ToUInt16(compiledFunction.ProgramNetIndex), 0);
            program.AddDataToCode(BitConverter.GetBytes(combinedNumbers.Value));
            Methods.Blocks[FB.Call].Invoke(program);
            // The callee's code is not simulated here, so its recorded stack depth and its use of
            // the input cells are applied to program.Stack directly.
            _imitateStackUsage.ImitateToDepth(compiledFunction.UsedStackDepth, program.Stack);
            _imitateStackUsage.ImitateInputArgumentsUse(
                GetStackCellsCountForInputs(function.GetInputs()), program.Stack);

            Methods.Blocks[FB.ExitFrame].Invoke(program);

            // destCellIndex starts at the input cell count and is incremented before each use.
            // With 2 input cells and 1 result cell, a single null constant is stored to cell 3.
            void InitializeResultStackCellToNull(ProgramCode code, int destCellIndex, int length)
            {
                for (var i = 0; i < length; i++)
                {
                    code.AddConstantBlockToCode(Methods.NullBytes);
                    Methods.Blocks[FB.TSet].Invoke(code, Methods.NullBytes);
                    destCellIndex++;
                    code.AddDataToCode(BitConverter.GetBytes((ushort) destCellIndex));
                    code.AddFunctionalBlockToCode(FB.CopyData);
                    Methods.Blocks[FB.CopyData].Invoke(code, destCellIndex);
                }
            }

            // Writes the cell count as a 16-bit operand before the Ssp block, then applies the
            // same count to the simulated stack.
            void AllocateForResultStackCell()
            {
                program.AddDataToCode(BitConverter.GetBytes((ushort) stackCellsCountForResult));
                program.AddFunctionalBlockToCode(FB.Ssp);
                Methods.Blocks[FB.Ssp].Invoke(program, stackCellsCountForResult);
            }
        }

        /// <summary>
        /// Runs the same library, compilation and modification checks as Build, but does not mark
        /// the element obsolete. It emits only the call instruction and its label, and updates the
        /// stack only through ImitateToDepth.
        /// </summary>
        public void AnalyzeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            if (!StSupportedSpecification.Instance.IsSatisfied(program.Generator.DeviceDescription))
                throw new NotSupportedException();

            var function = _functionRepo.LoadByUniqueId(element.FunctionUId)
                ?? throw new ComponentWasRemovedFromLibraryException(
                    Properties.Resources.DetectedElementThatIsNotInLibrary,
                    element);
            var compiledFunction = compiledFunctionRepo.LoadByCalledProgramElement(element.FunctionUId)
                ?? throw new CompilerException(
                    Properties.Resources.ST_FunctionWithError,
                    element);

            if (function.ApiModificationId != element.LastModificationId)
            {
                throw new CompilerException(
                    Properties.Resources.ST_FunctionWasModifed,
                    element);
            }

            program.AddFunctionalBlockToCode(FB.Call);
            // Unlike Build, this cast does not throw when the index is too large.
            var combinedNumbers = new FbLabelData((ushort) compiledFunction.ProgramNetIndex, 0);
            program.AddDataToCode(BitConverter.GetBytes(combinedNumbers.Value));
            _imitateStackUsage.ImitateToDepth(compiledFunction.UsedStackDepth, program.Stack);
        }

        /// <summary>
        /// Each input takes one cell when it has no array ranges (null or empty), and otherwise one
        /// cell per element. A scalar plus an array 0..4 gives 1 + 5 = 6.
        /// </summary>
        private static int GetStackCellsCountForInputs(IEnumerable<Input> inputs)
        {
            return inputs.Sum(input => input.ArrayRanges?.Any() != true
                                            ? 1
                                            : GetArrayElementsCount(input.ArrayRanges));
        }

        private static int GetStackCellsCountForResult(FunctionOutput output)
        {
            return output.ArrayRanges?.Any() != true
                       ? 1
                       : GetArrayElementsCount(output.ArrayRanges);
        }

        /// <summary>
        /// Adds the inclusive lengths of all ranges, so 0..3 and 1..2 give 4 + 2 = 6. Unlike
        /// ArrayRange.GetLength, the lengths are not clamped at zero.
        /// </summary>
        private static int GetArrayElementsCount(IEnumerable<ArrayRange> arrayRanges)
        {
            return arrayRanges.Sum(arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1);
        }

        private readonly IFunctionRepository _functionRepo;
        /// <summary>
        /// Created in the constructor rather than injected, so every instance of this service has
        /// its own.
        /// </summary>
        private readonly ImitateStackUsageService _imitateStackUsage;
    }
}
