/*
 * Simplifies connector point lists through a chain of rules, each transforming the sequence and
 * handing the result to the next. LineRule removes interior points that lie on a straight line
 * between their neighbours.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.Behaviors
{
	internal abstract class BasePointsRule
	{
		private readonly BasePointsRule _next;

		/// <summary>
		/// Rules run in construction order: this rule first, then the one passed as next.
		/// </summary>
		internal IEnumerable<NPointF> Run(IEnumerable<NPointF> points)
		{
			var result = RunRule(points);
			return _next == null ? result : _next.Run(result);
		}

		protected abstract IEnumerable<NPointF> RunRule(IEnumerable<NPointF> points);

		protected BasePointsRule(BasePointsRule next)
		{
			_next = next;
		}
	}

	internal sealed class LineRule : BasePointsRule
	{
		public LineRule(BasePointsRule next = null) : base(next)
		{
		}

		/// <summary>
		/// Lists with fewer than three points come back unchanged. When the middle point is
		/// collinear, prev stays put, so a whole collinear run shrinks to its ends:
		/// (0,0),(5,0),(10,0),(10,5) loses (5,0).
		/// </summary>
		protected override IEnumerable<NPointF> RunRule(IEnumerable<NPointF> connectorPoints)
		{
			List<NPointF> inputPoints = connectorPoints.ToList();
			var excessPoint = new List<NPointF>();

			using (List<NPointF>.Enumerator enumerator = inputPoints.GetEnumerator())
			{
				if (!enumerator.MoveNext())
				{
					return inputPoints;
				}

				NPointF prev = enumerator.Current;
				if (!enumerator.MoveNext())
				{
					return inputPoints;
				}

				NPointF curr = enumerator.Current;
				while (enumerator.MoveNext())
				{
					NPointF next = enumerator.Current;
					if (IsLine(next, prev, curr))
					{
						excessPoint.Add(curr);
						curr = next;
					}
					else
					{
						prev = curr;
						curr = next;
					}
				}
			}

			foreach (NPointF point in excessPoint)
			{
				inputPoints.Remove(point);
			}

			return inputPoints;
		}

		static bool IsLine(NPointF pt, NPointF pt1, NPointF pt2)
		{
			const double epsilon = 1.25;
			// The cross product equals twice the triangle's area; under 1.25 the three points
			// count as one line.
			return Math.Abs((pt.X - pt1.X) * (pt2.Y - pt1.Y) - (pt2.X - pt1.X) * (pt.Y - pt1.Y)) < epsilon;
		}
	}
}
