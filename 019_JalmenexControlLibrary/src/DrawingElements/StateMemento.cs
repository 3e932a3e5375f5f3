using System;
using System.Collections.Generic;

namespace Jalmenex.ControlLibrary.DrawingElements
{
	/// <summary>
	/// Снимок состояния элемента схемы: значения, которые элемент и его предки кладут в стек по
	/// очереди и достают в обратном порядке.
	/// </summary>
	[Serializable]
	public sealed class StateMemento
	{
		public Stack<object> Values { get; } = new Stack<object>();
	}
}
