// Stands in for Nevron.GraphicsCore's geometry values (points, sizes, rectangles, matrices) that
// the diagram and its callers use.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
	[Serializable]
	public struct NPointF
	{
		public static readonly NPointF Empty = new NPointF();
		public float X;
		public float Y;

		public NPointF(float x, float y)
		{
			X = x;
			Y = y;
		}

		public NPointF(PointF point) : this(point.X, point.Y)
		{
		}

		public NPointF Round() => new NPointF((float)Math.Round(X), (float)Math.Round(Y));
		public Point ToPoint() => new Point((int)X, (int)Y);
		public PointF ToPointF() => this;

		public static NPointF operator +(NPointF a, NPointF b) => new NPointF(a.X + b.X, a.Y + b.Y);
		public static NPointF operator -(NPointF a, NPointF b) => new NPointF(a.X - b.X, a.Y - b.Y);
		public static bool operator ==(NPointF a, NPointF b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(NPointF a, NPointF b) => !(a == b);
		public static implicit operator PointF(NPointF p) => new PointF(p.X, p.Y);
		public static implicit operator NPointF(PointF p) => new NPointF(p.X, p.Y);
		public override bool Equals(object obj) => obj is NPointF p && p == this;
		public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
		public override string ToString() => "{X=" + X + ", Y=" + Y + "}";
	}

	[Serializable]
	public struct NSizeF
	{
		public static readonly NSizeF Empty = new NSizeF();
		public float Width;
		public float Height;

		public NSizeF(SizeF size) : this(size.Width, size.Height)
		{
		}

		public NSizeF(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public SizeF ToSizeF() => this;

		public static bool operator ==(NSizeF a, NSizeF b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(NSizeF a, NSizeF b) => !(a == b);
		public static implicit operator SizeF(NSizeF s) => new SizeF(s.Width, s.Height);
		public static implicit operator NSizeF(SizeF s) => new NSizeF(s.Width, s.Height);
		public override bool Equals(object obj) => obj is NSizeF s && s == this;
		public override int GetHashCode() => Width.GetHashCode() ^ (Height.GetHashCode() * 397);
	}

	[Serializable]
	public struct NRectangleF
	{
		public static readonly NRectangleF Empty = new NRectangleF();
		public float X;
		public float Y;
		public float Width;
		public float Height;

		public NRectangleF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public NRectangleF(NPointF location, NSizeF size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public NRectangleF(RectangleF rect) : this(rect.X, rect.Y, rect.Width, rect.Height)
		{
		}

		public float Left => X;
		public float Top => Y;
		public float Right => X + Width;
		public float Bottom => Y + Height;
		public bool IsEmpty => Width <= 0 || Height <= 0;
		public NPointF Location
		{
			get => new NPointF(X, Y);
			set { X = value.X; Y = value.Y; }
		}
		public NSizeF Size
		{
			get => new NSizeF(Width, Height);
			set { Width = value.Width; Height = value.Height; }
		}
		public NPointF Center => new NPointF(X + Width / 2, Y + Height / 2);
		public NPointF RightBottom => new NPointF(Right, Bottom);

		public bool Contains(NPointF p) => p.X >= X && p.X <= Right && p.Y >= Y && p.Y <= Bottom;
		public bool Contains(float x, float y) => Contains(new NPointF(x, y));
		public bool Contains(NRectangleF r) => r.X >= X && r.Right <= Right && r.Y >= Y && r.Bottom <= Bottom;
		public bool IntersectsWith(NRectangleF r) => r.X < Right && X < r.Right && r.Y < Bottom && Y < r.Bottom;

		public void Offset(float dx, float dy)
		{
			X += dx;
			Y += dy;
		}

		public void Translate(float dx, float dy) => Offset(dx, dy);

		public bool EqualsWithTolerance(NRectangleF r, float tolerance) =>
			Math.Abs(X - r.X) <= tolerance && Math.Abs(Y - r.Y) <= tolerance &&
			Math.Abs(Width - r.Width) <= tolerance && Math.Abs(Height - r.Height) <= tolerance;

		public Rectangle ToRectangle() => Rectangle.Round(this);

		public void Inflate(float dx, float dy)
		{
			X -= dx;
			Y -= dy;
			Width += 2 * dx;
			Height += 2 * dy;
		}

		public static NRectangleF FromLTRB(float left, float top, float right, float bottom) =>
			new NRectangleF(left, top, right - left, bottom - top);

		public static NRectangleF Union(NRectangleF a, NRectangleF b) =>
			FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));

		/// <summary>
		/// The area both rectangles cover; Empty when they do not overlap.
		/// </summary>
		public static NRectangleF Intersection(NRectangleF a, NRectangleF b)
		{
			var left = Math.Max(a.X, b.X);
			var top = Math.Max(a.Y, b.Y);
			var right = Math.Min(a.Right, b.Right);
			var bottom = Math.Min(a.Bottom, b.Bottom);
			return right < left || bottom < top ? Empty : FromLTRB(left, top, right, bottom);
		}

		public static bool operator ==(NRectangleF a, NRectangleF b) =>
			a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(NRectangleF a, NRectangleF b) => !(a == b);
		public static implicit operator RectangleF(NRectangleF r) => new RectangleF(r.X, r.Y, r.Width, r.Height);
		public static implicit operator NRectangleF(RectangleF r) => new NRectangleF(r);
		public RectangleF ToRectangleF() => this;
		public override bool Equals(object obj) => obj is NRectangleF r && r == this;
		public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode();
	}

	[Serializable]
	public struct NRectangle
	{
		public static readonly NRectangle Empty = new NRectangle();
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public NRectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public NRectangle(Rectangle rect) : this(rect.X, rect.Y, rect.Width, rect.Height)
		{
		}

		public NRectangle(PointF location, SizeF size) : this(Rectangle.Round(new RectangleF(location, size)))
		{
		}

		public int Left => X;
		public int Top => Y;
		public int Right => X + Width;
		public int Bottom => Y + Height;
		public Point Center => new Point(X + Width / 2, Y + Height / 2);
		public bool IsEmpty => Width == 0 && Height == 0 && X == 0 && Y == 0;

		public static implicit operator Rectangle(NRectangle r) => new Rectangle(r.X, r.Y, r.Width, r.Height);
		public static implicit operator NRectangle(Rectangle r) => new NRectangle(r);
	}
}

namespace Nevron.GraphicsCore
{
	[Serializable]
	public struct NSize
	{
		public int Width;
		public int Height;

		public NSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public NSize(Size size) : this(size.Width, size.Height)
		{
		}

		public static implicit operator Size(NSize s) => new Size(s.Width, s.Height);
	}
}
