/*
 * Emits program code that calls a compiled ST function from a scheme element and models the call's
 * effect on the program's stack. Both analysis methods first check device support, that the
 * function is still in the library, that a compiled version exists, and that its API modification
 * id equals the element's. Analize then reserves one result cell, copies the input arguments, sets
 * the result cell to null, emits the call, and imitates stack usage. AnalizeWithoutStackChanging
 * emits the call and imitates only the called function's stack depth, leaving arguments and result
 * to its caller, SimulateFunctionElementService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.LowLevelStructures;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Properties;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class AnalyzeFunctionElementService : IAnalyzeFunctionElementService
    {
        private readonly IFunctionRepository _functionRepo;
        private readonly ImitateStackUsageService _imitateStackUsage;

        public AnalyzeFunctionElementService(IFunctionRepository codeElementRepository)
        {
            _functionRepo = codeElementRepository;
            _imitateStackUsage = new ImitateStackUsageService();
        }

        public void Analize(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            // Devices that fail the ST specification get NotSupportedException before any code is
            // emitted.
            if (!StSupportedSpecification.Instance.IsSatisfied(program.Generator.DeviceDescription))
            {
                throw new NotSupportedException();
            }

            // A function missing from the library raises an exception that carries the element, so
            // the element can be identified.
            var function = _functionRepo.LoadByUniqueId(element.FunctionUId) ?? throw new ComponentWasRemovedFromLibraryException(
                Resources.DetectedElementThatIsNotInLibrary,
                new []
                {
                    element
                });

            var compiledFunction = compiledFunctionRepo.LoadByCalledProgramElement(element.FunctionUId) ??
                                   throw new CompilerException(Resources.ST_FunctionWithError, new []{element});

            // Any difference between the library's API modification id and the element's is
            // reported as a compiler error.
            if (function.ApiModificationId != element.LastModificationId)
            {
                throw new CompilerException(
                    Resources.ST_FunctionWasModifed,
                    new []
                    {
                        element
                    });
            }

            var stackCellsCountForResult = GetStackCellsCountForResult();
            // Writes the cell count as 16-bit data and then the StackPush block, and invokes
            // StackPush so the modelled stack gains the result cell too.
            AllocateForResultStackCell();
            var inputArgumentsCount = (from PortConnection node in element.Ports.Nodes
                                              where node.TypePort == PortType.Input
                                              select node).Count();
            // The copy of the input arguments is emitted here, and the FB.Copy handler is then
            // invoked with the same three values so the modelled stack follows the emitted code.
            StackToStackBuilder.Build(
                program,
                stackCellsCountForResult,
                0,
                inputArgumentsCount,
                program.Generator.DeviceDescription.Architecture.InstructionSize);
            Methods.Blocks[FB.Copy].Invoke(program, new object[] { stackCellsCountForResult, 0, inputArgumentsCount });

            InitializeResultStackCellToNull(program, inputArgumentsCount);

            program.AddFunctionalBlockToCode(FB.ProgramCall);
            // Convert.ToUInt16 throws OverflowException when the compiled program index is
            // negative or above 65535.
            var calledProgramRefData = new FbLabelData(Convert.ToUInt16(compiledFunction.ProgramNetIndex), 0);
            program.AddDataToCode(BitConverter.GetBytes(calledProgramRefData.Value));
            Methods.Blocks[FB.ProgramCall].Invoke(program, Array.Empty<object>());

            // The stack is first grown to the called function's used depth, and then the input
            // arguments are marked as used.
            _imitateStackUsage.ImitateToDepth(compiledFunction.UsedStackDepth, program.Stack);
            _imitateStackUsage.ImitateInputArgumentsUse(
                (from PortConnection node in element.Ports.Nodes where node.TypePort == PortType.Input select node)
                .Count(), program.Stack);

            void AllocateForResultStackCell()
            {
                program.AddDataToCode(BitConverter.GetBytes((ushort)stackCellsCountForResult));
                program.AddFunctionalBlockToCode(FB.StackPush);
                Methods.Blocks[FB.StackPush].Invoke(program, new object[] { stackCellsCountForResult });
            }

            void InitializeResultStackCellToNull(ProgramCode program, int destCellIndex)
            {
                program.AddConstantBlockToCode(Methods.NullBytes);
                Methods.Blocks[FB.Push].Invoke(program, new object[] { Methods.NullBytes });
                // The target is one position past the input arguments. For example, two inputs
                // give rewrite index 3.
                destCellIndex++;
                program.AddDataToCode(BitConverter.GetBytes((ushort)destCellIndex));
                program.AddFunctionalBlockToCode(FB.RewriteSipop);
                Methods.Blocks[FB.RewriteSipop].Invoke(program, new object[] { destCellIndex });
            }

            // Only the ProgramReturn handler is invoked here, and no ProgramReturn code is added.
            Methods.Blocks[FB.ProgramReturn].Invoke(program, Array.Empty<object>());
        }

        public void AnalizeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            if (!StSupportedSpecification.Instance.IsSatisfied(program.Generator.DeviceDescription))
            {
                throw new NotSupportedException();
            }

            var function = _functionRepo.LoadByUniqueId(element.FunctionUId) ?? throw new ComponentWasRemovedFromLibraryException(
                               Resources.DetectedElementThatIsNotInLibrary,
                               new []
                               {
                                   element
                               });

            var compiledFunction = compiledFunctionRepo.LoadByCalledProgramElement(element.FunctionUId) ??
                      throw new CompilerException(Resources.ST_FunctionWithError, new[] { element });

            if (function.ApiModificationId != element.LastModificationId)
            {
                throw new CompilerException(
                    Resources.ST_FunctionWasModifed,
                    new[]
                    {
                        element
                    });
            }

            program.AddFunctionalBlockToCode(FB.ProgramCall);
            var calledProgramRefData = new FbLabelData((ushort)compiledFunction.ProgramNetIndex, 0);
            program.AddDataToCode(BitConverter.GetBytes(calledProgramRefData.Value));
            // No result cell is reserved on this path, so only the called function's depth is
            // imitated.
            _imitateStackUsage.ImitateToDepth(compiledFunction.UsedStackDepth, program.Stack);
        }

        private static int GetStackCellsCountForResult()
        {
            // Every function result takes exactly one stack cell.
            return 1;
        }
    }
}
