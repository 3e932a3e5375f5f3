using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
	public partial class DrawingDocument
	{
		[NonSerialized]
		private ICompilerFactory _compilerFactory;

		[NonSerialized]
		private List<Element> _errorElements;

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

		/// <summary>
		/// Отмечает элемент, на котором компиляция нашла ошибку или предупреждение.
		/// </summary>
		internal void AddErrorElement(Element element, Jalmenex.Compiling.ClassError category)
		{
			(_errorElements ??= new List<Element>()).Add(element);
			if (category == Jalmenex.Compiling.ClassError.Warning)
				element.SetWarningState();
			else
				element.SetErrorState();
		}

		/// <summary>
		/// Возвращает обычный вид элементам, отмеченным прошлой компиляцией.
		/// </summary>
		public void ResetListErrorElements()
		{
			if (_errorElements == null)
				return;
			foreach (Element element in _errorElements)
				element.SetDefaultState();
			_errorElements.Clear();
		}
	}
}
