// Stands in for Nevron.Diagram.Batches: operations on a set of nodes of a document (insert,
// delete, reorder, translate, align to the grid, change protection), each giving a transaction
// result.
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.Batches
{
	public class NBatchAction
	{
		public NBatchAction(NDocument document, NNodeList nodes)
		{
			Document = document;
			Nodes = nodes ?? new NNodeList();
		}

		public NDocument Document { get; }
		public NNodeList Nodes { get; }

		protected IEnumerable<NModel> Models => Nodes.OfType<NModel>();

		public NRectangleF Bounds
		{
			get
			{
				var bounds = Models.Select(m => m.Bounds).ToList();
				return bounds.Count == 0 ? NRectangleF.Empty : bounds.Aggregate(NRectangleF.Union);
			}
		}

		public bool CanChangeProtection() => Models.Any();

		public NTransactionResult ChangeProtection(NAbilities protection, bool record)
		{
			foreach (var model in Models)
			{
				model.Protection = protection;
			}
			return Done();
		}

		protected NTransactionResult Done()
		{
			if (Document != null)
			{
				Document.IsModified = true;
				Document.SmartRefreshAllViews();
			}
			return new NTransactionResult();
		}
	}

	public class NBatchInsert : NBatchAction
	{
		public NBatchInsert(NDocument document, NNodeList nodes) : base(document, nodes)
		{
		}

		public bool CanInsert(NDiagramElementComposite target) => CanInsert(target, target?.ChildrenCount(null) ?? 0, false);

		/// <summary>
		/// Nodes that stand in another composite, of this document or another, move into the target.
		/// </summary>
		public bool CanInsert(NDiagramElementComposite target, int index, bool record) =>
			target != null && index >= 0 && Nodes.Count > 0 && Nodes.All(node => node.ParentNode != target && node != target);

		public NTransactionResult Insert(NDiagramElementComposite target) => Insert(target, target.ChildrenCount(null), false);

		public NTransactionResult Insert(NDiagramElementComposite target, int index, bool record)
		{
			if (!CanInsert(target, index, record))
			{
				var failed = new NTransactionResult(TransactionResultStatus.Failed);
				failed.ErrorLog.Add("The nodes cannot be inserted into " + (target?.Name ?? "no composite") + ".");
				return failed;
			}
			foreach (var node in Nodes)
			{
				target.InsertChild(index++, node);
			}
			return Done();
		}

		public NTransactionResult Append(NDiagramElementComposite target, bool record) => Insert(target, target.ChildrenCount(null), record);
	}

	public class NBatchDelete : NBatchAction
	{
		public NBatchDelete(NDocument document, NNodeList nodes) : base(document, nodes)
		{
		}

		public bool CanDelete(bool record) => Nodes.Count > 0 &&
			Nodes.All(node => node.ParentNode is NDiagramElementComposite && !((node as NModel)?.Protection[AbilitiesMask.Delete] ?? false));

		public NTransactionResult Delete(bool record)
		{
			var result = new NTransactionResult();
			foreach (var node in Nodes.ToList())
			{
				if (!(node.ParentNode is NDiagramElementComposite parent) || !parent.RemoveChild(node))
				{
					result.Status = TransactionResultStatus.Failed;
				}
			}
			result.Combine(Done(), true);
			return result;
		}
	}

	/// <summary>
	/// Changes the drawing order of the nodes among their siblings.
	/// </summary>
	public class NBatchReorder : NBatchAction
	{
		public NBatchReorder(NDocument document, NNodeList nodes) : base(document, nodes)
		{
		}

		private IEnumerable<(NDiagramElementComposite parent, NNode node)> Placed =>
			Nodes.OfType<NNode>().Where(n => n.ParentNode is NDiagramElementComposite).Select(n => ((NDiagramElementComposite)n.ParentNode, n));

		public bool CanBringForward(bool record) => Placed.Any(p => p.parent.IndexOfChild(p.node) < p.parent.ChildrenCount(null) - 1);
		public bool CanSendBackward(bool record) => Placed.Any(p => p.parent.IndexOfChild(p.node) > 0);

		public NTransactionResult BringToFront(bool record)
		{
			foreach (var (parent, node) in Placed.ToList())
			{
				parent.MoveChild(node, int.MaxValue);
			}
			return Done();
		}

		public NTransactionResult SendToBack(bool record)
		{
			foreach (var (parent, node) in Placed.Reverse().ToList())
			{
				parent.MoveChild(node, 0);
			}
			return Done();
		}
	}

	public class NBatchTranslate : NBatchAction
	{
		public NBatchTranslate(NDocument document, NNodeList nodes) : base(document, nodes)
		{
		}

		public NTransactionResult Translate(float dx, float dy, bool record) => Translate(dx, dy, record, false);

		public NTransactionResult Translate(float dx, float dy, bool record, bool ignoreProtection)
		{
			foreach (var element in Nodes.OfType<NDiagramElement>())
			{
				if (ignoreProtection || !((element as NModel)?.Protection[AbilitiesMask.Move] ?? false))
				{
					element.Translate(dx, dy);
				}
			}
			return Done();
		}
	}

	public class NBatchLayout : NBatchAction
	{
		public NBatchLayout(NDocument document, NNodeList nodes) : base(document, nodes)
		{
		}

		public bool CanAlignToGrid(NPointF origin, NSizeF cellSize, bool record) => cellSize.Width > 0 && cellSize.Height > 0 && Models.Any();

		/// <summary>
		/// Moves each model so that its top left corner sits on the nearest grid point.
		/// </summary>
		public NTransactionResult AlignToGrid(NPointF origin, NSizeF cellSize, bool record)
		{
			foreach (var model in Models)
			{
				var location = model.Location;
				var x = origin.X + (float)Math.Round((location.X - origin.X) / cellSize.Width) * cellSize.Width;
				var y = origin.Y + (float)Math.Round((location.Y - origin.Y) / cellSize.Height) * cellSize.Height;
				model.Translate(x - location.X, y - location.Y);
			}
			return Done();
		}
	}
}
