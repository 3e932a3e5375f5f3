/*
 * Adds single function blocks to a program by building a ConstantElement for each. It also pushes
 * and pops the program's stack, and those methods return the builder so calls can be chained.
 */
using Jalmenex.Compiling;
using Jalmenex.Compiling.Export;
using Jalmenex.ProgrammableRelay;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
	sealed class ManualProgramBuilder
	{
		private readonly ProgramCode _program;
		private readonly ICompiler _container;
		private readonly ISynchronizationContext _context;

		public ManualProgramBuilder(ProgramCode program, ICompiler container, ISynchronizationContext context)
		{
			_program = program;
			_container = container;
			_context = context;
		}

		public FunctionalBlock Build<T>(FB block, T value, VariableType variableType = VariableType.GetVariableTypeByType)
		{
			ConstantElement<T>
				.Create((int)block, value, variableType)
				.Build(_program, _container, _context);
			// The result is looked up in the shared Methods.Blocks table by the same block key,
			// not taken from the element that was built.
			return Methods.Blocks[block];
		}

		public FunctionalBlock Build(FB block)
		{
			ConstantElement<object>
				.Create((int)block, null)
				.Build(_program, _container, _context);
			return Methods.Blocks[block];
		}

		public ManualProgramBuilder PushToStack()
		{
			_program.Stack.PushCell(StackCell.Empty);
			return this;
		}

		public ManualProgramBuilder PopFromStack()
		{
			_program.Stack.Pop();
			return this;
		}
	}
}
