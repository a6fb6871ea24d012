using System;

namespace CasualUtilities
{
	/// <summary>
	/// Grid coordinates compared by value, written as "(x,y)".
	/// </summary>
	[Serializable]
	public struct Index2D
	{
		public int x;
		public int y;

		public Index2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Minima are included and maxima excluded, so IsIn(0, Width, 0, Height) tests a grid cell.
		/// </summary>
		public bool IsIn(int minX, int maxX, int minY, int maxY)
		{
			return x >= minX && x < maxX && y >= minY && y < maxY;
		}

		public static Index2D operator +(Index2D a, Index2D b)
		{
			return new Index2D(a.x + b.x, a.y + b.y);
		}

		public static bool operator ==(Index2D a, Index2D b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Index2D a, Index2D b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Index2D && this == (Index2D)obj;
		}

		public override int GetHashCode()
		{
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", x, y);
		}
	}
}
