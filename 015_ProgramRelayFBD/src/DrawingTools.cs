namespace ProgramRelayFBD
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using DomainLayer.Interfaces;
	using DomainLayer.Helper;
	using EventHint;
	using Nevron.Diagram.WinForm;
	using Nevron.Dom;
	using Nevron.Filters;
	using Nevron.GraphicsCore;
	using Jalmenex.ExternalInterfaces;
	using Jalmenex.ExternalInterfaces.History;
	using ProgramRelayFBD.DomainLayer.Factories;
	using Diagram = Nevron.Diagram;
	using Properties;
	using Nevron.UI.WinForm.Controls;
	using Nevron.Diagram;

	#region NMyDragDropTargetTool

	/// <summary>
	/// Переопределяет класс для доступа к внутренним методам и свойствам
	/// Добавляет реализацию контроля объетов, перетаскиваемых на рабочию область
	/// </summary>
	public sealed class NMyDragDropTargetTool : NDragDropTargetTool
	{
		private IDragDropElementService _dragDropStrategy;

		public NMyDragDropTargetTool()
		{
			_dragDropStrategy = DragDropDefaultService.Instance;
		}

		private static IDragDropElementService SelectStrategy(IDataObject data)
		{
			// A tree node whose tag is a variable description gets the variable reference
			// strategy; otherwise library data gets the library strategy; anything else gets the
			// default one.
			var treeNode = data.GetData(typeof(NTreeNode)) as NLightUIObject;
			if (treeNode != null && treeNode.Tag is BaseVariableInfo)
				return new DragDropVariableReferenceService(VariableElementFactory.Instance);

			if (data.GetFormats().Contains("Library Data Object"))
				return new DragDropFromNevronLibraryService();

			return DragDropDefaultService.Instance;
		}

		public override bool ProcessDragEnter(DragEventArgs e)
		{
			// The strategy is chosen on enter and kept for DragOver and DragDrop; ProcessDragDrop
			// sets it back to the default in its finally block.
			_dragDropStrategy = SelectStrategy(e.Data);

			var eventArgs = new CancelableEventArgs<DragEventArgs>(e);
			if (!_dragDropStrategy.CanDropOnEnter(this, eventArgs))
				return false;

			// A strategy that marks the event handled bypasses the base enter handling.
			return eventArgs.Handled || base.ProcessDragEnter(e);
		}

		public override bool ProcessDragOver(DragEventArgs e)
		{
			var eventArgs = new CancelableEventArgs<DragEventArgs>(e);
			if (!_dragDropStrategy.CanDropOnOver(this, eventArgs))
				return false;

			return eventArgs.Handled || base.ProcessDragOver(e);
		}

		public override bool ProcessDragDrop(DragEventArgs e)
		{
			var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));

			var isHistoryDefined = history != null;
			
			try
			{
				if (isHistoryDefined)
				{
					history.StartTransaction(new GroupAction("Insert Element", Document));
				}

				_dragDropStrategy.Drop(this, e);
				EndMove(false);
				return true;
			}
			catch (InvalidOperationException ex)
			{
				// Only the InvalidOperationException path rolls the transaction back; other
				// exceptions keep whatever was changed.
				if (isHistoryDefined)
				{
					history.Rollback();
				}

				MessageBoxEx.Show(View, ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
			}
			catch (Exception)
			{
				MessageBoxEx.Show(Resources.DragDropVariableReferenceUnknownException, Resources.UnknownError,
					MessageBoxButtons.OK, JalmenexSystemImages.Error);
			}
			finally
			{
				// Commit runs on every path, including after a rollback.
				if (isHistoryDefined)
				{
					history.Commit();
				}

				_dragDropStrategy = DragDropDefaultService.Instance;
			}
			return false;
		}
	}
	#endregion

	#region NMyMoveTool

	/// <summary>
	/// Перегружает класс для перемещения выбранных элементов
	/// </summary>
	public sealed class NMyMoveTool: NMoveTool
	{
		/// <summary>
		/// Управляет перемещением выбранных элементов
		/// </summary>
		public class MoveElements
		{
			#region fields
			private NRectangleF rectLimit;
			private NRectangleF rectElemMove;
			private AbilitiesMask protection;

			private NPointF pointLastPos;

			#endregion

			#region property

			/// <summary>
			/// Координаты последнего указателя
			/// </summary>
			internal NPointF PointLastPos { get { return pointLastPos; } }

			/// <summary>
			/// Прямоугольник границ разрешения действий
			/// </summary>
			internal NRectangleF RectLimit { get { return rectLimit; } }

			/// <summary>
			/// Прямоугольник выбранных элементов
			/// </summary>
			internal NRectangleF RectElemMove { get { return rectElemMove; } }

			/// <summary>
			/// Перемещаемых элементов
			/// </summary>
			internal bool Empty { get { return rectElemMove == NRectangleF.Empty; } }

			#endregion

			#region ctor
			internal MoveElements()
			{
				rectLimit = rectElemMove = NRectangleF.Empty;
			}
			#endregion

			#region internal methods
			/// <summary>
			/// Добавляет элемент в управление перемещаемыми элементами
			/// </summary>
			/// <param name="shape">Элемент</param>
			/// <param name="pointStart">Стартовые координаты указателя</param>
			/// <param name="drawing">Используемый документ</param>
			internal void Add(NShape shape, NPointF pointStart, NDrawingDocument drawing)
			{
				if (shape == null)
					return;

				// The moved rectangle is the union of all added bounds; the first shape replaces
				// the Empty value, since a union with Empty would not give just that shape's
				// bounds.
				rectElemMove = rectElemMove == NRectangleF.Empty ?
					shape.Bounds : NRectangleF.Union(rectElemMove, shape.Bounds);

				if (shape is Element)
				{
					var elem = (Element) shape;

					// The allowed area is the intersection of each element's own move area, so the
					// group may only go where every element may go. Shapes that are not Element
					// add nothing to the limit.
					rectLimit = rectLimit == NRectangleF.Empty ?
						elem.GetRectMove(drawing) : NRectangleF.Intersection(rectLimit, elem.GetRectMove(drawing));
				}

				// Protection bits accumulate with OR over every added shape, so one shape carrying
				// a bit makes the whole group behave as if it carried it.
				protection |= shape.Protection.Mask;
				pointLastPos = pointStart;
			}

			/// <summary>
			/// Сбрасывает все параметры к исходным
			/// </summary>
			internal void Reset()
			{
				rectElemMove = NRectangleF.Empty;
				rectLimit = NRectangleF.Empty;
				protection = default(AbilitiesMask);
			}

			/// <summary>
			/// Перемещает управляемые элементы в новое место
			/// </summary>
			/// <param name="mousePoint">Место расположения указателя</param>
			internal void Translate(NPointF mousePoint)
			{
				// The X shift is applied only when the Move bit is absent from the combined mask;
				// the Y shift is always applied. Example: last point (10,10), mouse (15,12), no
				// Move bit: rectangle shifts by (5,2); with the bit set it shifts by (0,2).
				rectElemMove.Translate((protection & AbilitiesMask.Move) != AbilitiesMask.Move ? 
					mousePoint.X - pointLastPos.X : 0, mousePoint.Y - pointLastPos.Y);
				pointLastPos = mousePoint;
			}

			/// <summary>
			/// Проверяет на вхождения прямоугольника элементов в прямоугольник границ разрешения действий
			/// </summary>
			/// <returns>Да/Нет</returns>
			internal bool Contains()
			{
				// With no limit gathered (no Element among the shapes) every position is accepted.
				return rectLimit == NRectangleF.Empty || rectLimit.Contains(rectElemMove);
			}

			#endregion
		}

		#region fields

		/// <summary>
		/// Управление перемещением выбранных элементов
		/// </summary>
		private MoveElements moveElement;

		#endregion

		#region ctor

		/// <summary>
		/// Конструктор класса
		/// </summary>
		public NMyMoveTool()
		{
			moveElement = new MoveElements();

			Mode = MoveToolMode.CanvasMove;
			AllowDuplication = false;
		}
		#endregion

		#region protected members

		/// <summary>
		/// Переопределённый обработчик на событие окончание перемещения(переносим в конец транзакции)
		/// </summary>
		/// <param name="commit">State of the tool.</param>
		protected override void EndMove(bool commit)
		{
			// Nothing was tracked, or the pointer ended where it started: the base call runs
			// without the update brackets and the transaction opened in StartMove is committed.
			if (moveElement.Empty || StartMouseInfo.ScenePoint == moveElement.PointLastPos)
			{
				base.EndMove(commit);
				var startHistory = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
				if (startHistory != null)
					startHistory.Commit();
				return;
			}

			var viewTemp = (NView) View;

			// Base EndMove runs inside view and document update brackets so its changes are
			// applied as one batch; the history commit follows after the brackets close.
			viewTemp.BeginInit();
			Document.BeginUpdate();
			base.EndMove(commit);
			Document.EndUpdate();
			viewTemp.EndInit();

			var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
			if (history != null)
				history.Commit();
		}
		/// <summary>
		/// Переопределённый обработчик на событие старт перемещения
		/// Формируем список выбранных элементов(управление)
		/// </summary>
		protected override void StartMove()
		{
			moveElement.Reset();

			var view = View as DrawingView;
			if (view != null)
			{
				foreach (INNode node in View.Selection.Nodes)
				{
					// Routable connectors are skipped: neither their bounds nor their protection
					// affect the group rectangle or limit.
					if (node is Nevron.Diagram.NRoutableConnector)
						continue;
					moveElement.Add(node as NShape, StartMouseInfo.ScenePoint, Document);
				}
			}
			
			// This runs after the null check on view, so a View that is not a DrawingView will
			// throw here.
			var nodesInternalConn = view.GetInternalConnectors(view.Selection.Nodes);
			foreach (NShape shape in nodesInternalConn)
				moveElement.Add(shape, StartMouseInfo.ScenePoint, Document);

			// Internal connectors are added to the selection so they move together with their
			// blocks.
			view.Selection.MultiSelect(nodesInternalConn);

			var history = (HistoryManager)Document.GetServiceOfType(typeof(HistoryManager));
			// The transaction is opened before base.StartMove so every change of this move goes
			// into one undo group, which EndMove commits.
			if (history != null)
				history.StartTransaction(new GroupAction("Move element", Document));

			base.StartMove();
		}
		/// <summary>
		/// Переопределённый обработчик на перемещение выбранных элементов
		/// </summary>
		protected override void Move()
		{
			if (moveElement.Empty)
				return;

			//Перемещаем управляемые элементы
			moveElement.Translate(Controller.MouseInfo.ScenePoint);
			//Проверяем вхождение прямоугольника элементов в прямоугольник границ разрешения действий
			if (!moveElement.Contains())
				return;

			base.Move();
		}

		protected override void RequestReadyToActivateCursor(Cursor cursor)
		{
			var view = View as DrawingView;
			if (view != null && view.ToolConnector != null && !view.ToolConnector.Enabled)
				base.RequestReadyToActivateCursor(cursor);
		}

		#endregion
	}
	#endregion

	#region NMySelectorTool

	/// <summary>
	/// Перегружает класс для механизма селектирования(выбора элементов)
	/// </summary>
	public sealed class NMySelectorTool: NSelectorTool
	{
		#region fields

		/// <summary>
		/// Множество выбранных элементов
		/// </summary>
		private readonly NNodeList selectedNodes = new NNodeList();

		#endregion

		#region private methods

		/// <summary>
		/// Изменяет расширенные права
		/// </summary>
		/// <param name="list">Множество элементов</param>
		/// <param name="abilities">Права для изменения</param>
		private void ChangeProtection(NNodeList list, NAbilities abilities)
		{
			var batch = new Diagram.Batches.NBatchAction(Document, list);
			if (batch.CanChangeProtection())
				batch.ChangeProtection(abilities, true);
		}

		#endregion

		#region protected members

		/// <summary>
		/// Переопределённый обработчик на событие при выборке элемента глубже(предыдущий элемент выбранный)
		/// </summary>
		protected override void DrillDownSelect()
		{
			base.DrillDownSelect();

			var modifiedService = (ModifiedService)Document.GetServiceOfType(typeof(ModifiedService));
			if (modifiedService == null)
				throw new ArgumentNullException("modifiedService");

			// Connectors stored by the previous drill-down get Select and StartPick abilities back
			// before the list is refilled.
			if (selectedNodes.Count > 0)
			{
				var filteredNodes = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(Diagram.NRoutableConnector)));
				if (filteredNodes.Count > 0)
				{
					// The modified service is paused so the protection change does not mark the
					// document as modified.
					modifiedService.Pause(delegate() { ChangeProtection(filteredNodes, new NAbilities(AbilitiesMask.Select | AbilitiesMask.StartPick)); });
				}
				selectedNodes.Clear();
			}

			var selection = View.Selection;
			if (selection.NodesCount > 0)
			{
				selectedNodes.AddRange(selection.Nodes);
				var filteredNodes = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(Diagram.NRoutableConnector)));
				// Only when the whole selection is routable connectors is their protection
				// narrowed to Select.
				if (filteredNodes.Count == selectedNodes.Count)
				{
					modifiedService.Pause(delegate() { ChangeProtection(filteredNodes, new NAbilities(AbilitiesMask.Select)); });
				}
				selection.SingleSelect(selectedNodes);			
			}
		}
		/// <summary>
		/// Переопределённый обработчик на событие щучка выборки элемента
		/// </summary>
		protected override void ClickSelect()
		{
			base.ClickSelect();
			DeselectElements();
		}
		/// <summary>
		/// Переопределённый обработчик на событие выбор элементов с помощью мыши
		/// </summary>
		protected override void RegionSelect()
		{
			base.RegionSelect();
			DeselectElements();
		}
		/// <summary>
		/// Отсеивание элементов
		/// </summary>
		private void DeselectElements()
		{
			bool hasInternalConnectors = false;

			var nodesNotInternalConn = new NNodeList();
			var view = View as DrawingView;

			// Inputs, outputs and routable connectors become candidates for deselection; any other
			// node sets the flag.
			foreach (INNode node in View.Selection.Nodes)
			{
				if (node is BaseElementInput || node is BaseElementOutput || node is NRoutableConnector)
					nodesNotInternalConn.Add(node);
				else
					hasInternalConnectors = true;
			}
			if (view != null)
			{
				// Internal connectors of the selection are kept selected, even when they are
				// inputs, outputs or connectors.
				foreach (INNode node in view.GetInternalConnectors(View.Selection.Nodes))
					nodesNotInternalConn.Remove(node);
			}
			// Candidates are dropped only when the selection also holds some other node, so a
			// selection of only inputs, outputs or connectors stays as it is.
			if (nodesNotInternalConn.Count > 0 & hasInternalConnectors)
			{
				View.Selection.Deselect(nodesNotInternalConn);
			}
		}

		#endregion
	}
	#endregion

	#region NMyKeyboardTool

	/// <summary>
	/// Перегружает класс для обработки нажатых кнопок
	/// </summary>
	public sealed class NMyKeyboardTool: NKeyboardTool
	{
		#region fields

		/// <summary>
		/// Перемещаемые элементы
		/// </summary>
		private NMyMoveTool.MoveElements moveElement;

		#endregion

		#region ctor

		/// <summary>
		/// Конструктор
		/// </summary>
		public NMyKeyboardTool()
		{
			moveElement = new NMyMoveTool.MoveElements();
		}

		#endregion

		#region protected members

		/// <summary>
		/// Измнение костылём множественных одинаковых событий
		/// слева
		/// </summary>
		protected override void NudgeOrResizeLeft()
		{
			// The base nudge is bracketed by view and document updates so its changes are applied
			// together.
			var viewTemp = (NView) View;

			viewTemp.BeginInit();
			Document.BeginUpdate();
			base.NudgeOrResizeLeft();
			Document.EndUpdate();
			viewTemp.EndInit();
		}
		/// <summary>
		/// Измнение костылём множественных одинаковых событий
		/// снизу
		/// </summary>
		protected override void NudgeOrResizeBottom()
		{
			var viewTemp = (NView) View;

			viewTemp.BeginInit();
			Document.BeginUpdate();
			base.NudgeOrResizeBottom();
			Document.EndUpdate();
			viewTemp.EndInit();
		}
		/// <summary>
		/// Измнение костылём множественных одинаковых событий
		/// справа
		/// </summary>
		protected override void NudgeOrResizeRight()
		{
			var viewTemp = (NView) View;

			viewTemp.BeginInit();
			Document.BeginUpdate();
			base.NudgeOrResizeRight();
			Document.EndUpdate();
			viewTemp.EndInit();
		}
		/// <summary>
		/// Измнение костылём множественных одинаковых событий
		/// сверху
		/// </summary>
		protected override void NudgeOrResizeTop()
		{
			var viewTemp = (NView) View;

			viewTemp.BeginInit();
			Document.BeginUpdate();
			base.NudgeOrResizeTop();
			Document.EndUpdate();
			viewTemp.EndInit();
		}

		/// <summary>
		/// Выполняет анализ переданного значения, и определяет относится ли клавиша к перемещению элементов
		/// </summary>
		/// <param name="keyData">Нажатая клавиша</param>
		public override bool IsInputKey(Keys keyData)
		{
			// The group is rebuilt on every key check so the bounds match the current selection;
			// only Element nodes are counted.
			moveElement.Reset();
			foreach (object item in View.Selection.Nodes)
			{
				var node = item as INNode;
				if (node is Element)
					moveElement.Add((Element)node, Controller.MouseInfo.ScenePoint, Document);
			}

			if (moveElement.RectElemMove != NRectangleF.Empty)
			{
				switch (keyData)
				{
					case Keys.Left:
						// An arrow key pointing toward a limit edge the group already touches or
						// crosses is not taken as an input key, so no nudge is made. When no limit
						// was gathered it is Empty and its edges are compared as is.
						if (moveElement.RectElemMove.X <= moveElement.RectLimit.X)
							return false;
						break;
					case Keys.Right:
						if (moveElement.RectElemMove.Right >= moveElement.RectLimit.Right)
							return false;
						break;
					case Keys.Up:
						if (moveElement.RectElemMove.Y <= moveElement.RectLimit.Y)
							return false;
						break;
					case Keys.Down:
						if (moveElement.RectElemMove.Bottom >= moveElement.RectLimit.Bottom)
							return false;
						break;
					default:
						break;
				}
			}

			return base.IsInputKey(keyData);
		}

		#endregion
	}
	#endregion
}
