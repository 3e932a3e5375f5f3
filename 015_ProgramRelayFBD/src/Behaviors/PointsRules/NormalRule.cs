/*
 * Makes every segment of a connector horizontal or vertical. A diagonal segment gets a corner
 * point, choosing whichever of the two L-shaped corners leaves fewer points once LineRule merges
 * collinear points with the neighbouring original points.
 */
namespace ProgramRelayFBD.Behaviors.PointsRules
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Nevron.GraphicsCore;

	internal sealed class NormalRule : BasePointsRule
	{
		private readonly LineRule _lineRule;

		public NormalRule(BasePointsRule next = null) : base(next)
		{
			_lineRule = new LineRule();
		}

		protected override IEnumerable<NPointF> RunRule(IEnumerable<NPointF> source)
		{
			var initial = source.ToList();
			var result = initial.ToList();

			var ptIndex = 0;
			// Each pair is replaced by its two or three normalized points. The index then moves to
			// the last inserted point, so the next pair starts from it.
			while (ptIndex + 1 < result.Count)
			{
				List<NPointF> connPts = result.Skip(ptIndex).Take(2).ToList();
				NPointF pt1 = connPts[0];
				if (connPts.Count < 2)
				{
					break;
				}

				NPointF pt2 = connPts[1];
				result.RemoveRange(ptIndex, 2);

				// The index subtracts the points inserted so far to map back into the original
				// list. For example, with no insertions, initial 4 and result 2 after removal, it
				// equals ptIndex.
				var points = IsNormal(pt1, pt2) ? new[] { pt1, pt2 } : OptimizePoints(pt1, pt2, ptIndex + initial.Count - result.Count - 2, initial);

				List<NPointF> normalizingPoints = points.ToList();
				result.InsertRange(ptIndex, normalizingPoints);

				ptIndex = Math.Max(ptIndex + normalizingPoints.Count - 1, 0);
			}

			return result;
		}

		/// <summary>
		/// On a tie the horizontal-first corner wins. Example: (0,0)-&gt;(10,5) followed by
		/// (10,20): the vertical-first path keeps 4 points, while the horizontal-first path merges
		/// (10,5), giving 3. After trimming the neighbours, (0,0),(10,0) is inserted.
		/// </summary>
		IEnumerable<NPointF> OptimizePoints(NPointF pt1, NPointF pt2, int index, ICollection<NPointF> sourcePoints)
		{
			var before = sourcePoints.Skip(index - 1).Take(1).ToList();
			var after = sourcePoints.Skip(index + 2).Take(1).ToList();
			var first = _lineRule.Run(before.Concat(new[] { pt1, new NPointF(pt1.X, pt2.Y), pt2 }).Concat(after)).ToArray();
			var second = _lineRule.Run(before.Concat(new[] { pt1, new NPointF(pt2.X, pt1.Y), pt2 }).Concat(after)).ToArray();

			IEnumerable<NPointF> result = first.Length < second.Length ? first : second;
			// The neighbouring points were only context for the merge and are trimmed off again.
			if (before.Count > 0)
			{
				result = result.Skip(1);
			}

			if (after.Count > 0)
			{
				result = result.Take(result.Count() - 1);
			}

			return result;
		}

		static bool IsNormal(NPointF pt1, NPointF pt2)
		{
			const double epsilon = 1.25;
			// Within 1.25 on either axis, the segment already counts as axis-aligned.
			return Math.Abs(pt1.X - pt2.X) < epsilon || Math.Abs(pt1.Y - pt2.Y) < epsilon;
		}
	}
}
