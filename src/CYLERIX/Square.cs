using SimpleJSON;

namespace CYLERIX
{
	/// <summary>
	/// A column and row on the board; two squares are equal when both match.
	/// </summary>
	public class Square
	{
		private int column;
		private int row;

		public Square(int column, int row)
		{
			this.column = column;
			this.row = row;
		}

		public static Square FromJSON(JSONClass json)
		{
			return new Square(json["col"].AsInt, json["row"].AsInt);
		}

		public int Column
		{
			get { return column; }
		}

		public int Row
		{
			get { return row; }
		}

		public Square Add(Square other)
		{
			return new Square(column + other.column, row + other.row);
		}

		/// <summary>
		/// The same square seen from the other side of the board (a half turn) when condition
		/// holds, else this same square.
		/// </summary>
		public Square Rotated(int size, bool condition)
		{
			if (condition) {
				return new Square(size - 1 - column, size - 1 - row);
			}
			return this;
		}

		public override bool Equals(object obj)
		{
			Square other = obj as Square;
			return other != null && other.column == column && other.row == row;
		}

		public override int GetHashCode()
		{
			return column * 31 + row;
		}

		public static bool operator ==(Square a, Square b)
		{
			if (ReferenceEquals(a, null)) return ReferenceEquals(b, null);
			return a.Equals(b);
		}

		public static bool operator !=(Square a, Square b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", column, row);
		}
	}
}
