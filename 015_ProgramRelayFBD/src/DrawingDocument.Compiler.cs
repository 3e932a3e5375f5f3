using System;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		[NonSerialized]
		private ICompilerFactory _compilerFactory;

		/// <summary>
		/// Factory of the compilers of the document's program; the container of the document's tab
		/// sets it.
		/// </summary>
		public ICompilerFactory CompilerFactory
		{
			get => _compilerFactory;
			set => _compilerFactory = value;
		}

		/// <summary>
		/// Compiler of the program of the document for its device, shown in the view.
		/// </summary>
		public BaseCompiler CreateCompiler(DrawingView view, bool isUpdatesIndicators = true)
		{
			if (_compilerFactory == null)
			{
				throw new InvalidOperationException(nameof(CompilerFactory));
			}

			return _compilerFactory.CreateCompiler(view, DeviceDescription, isUpdatesIndicators);
		}
	}
}
