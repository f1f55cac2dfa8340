using System.Collections.Generic;

namespace CYLERIX
{
	public class Bomb : Soldier
	{

		public override bool IsBomb { get { return true; } }

		/// <summary>
		/// Bombs never move, so they have no targets.
		/// </summary>
		public override List<Square> ValidMovesFrom(Square origin, Board board)
		{
			return new List<Square>();
		}

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitBomb(this);
		}
	}

	/// <summary>
	/// Uses the move rules of the Soldier base class.
	/// </summary>
	public class BombDefuser : Soldier
	{
		public override bool IsBombDefuser { get { return true; } }

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitBombDefuser(this);
		}
	}

	public class GenericSoldier : Soldier
	{
		private int rank;

		public GenericSoldier(int rank)
		{
			this.rank = rank;
		}

		public override bool IsGeneric { get { return true; } }

		public int Rank
		{
			get { return rank; }
		}

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitGenericSoldier(this);
		}
	}

	public class Hawk : Soldier
	{
		public override bool IsHawk { get { return true; } }

		/// <summary>
		/// Twelve targets: the four orthogonal neighbours plus the eight L-shaped jumps. For
		/// example, from (4,0) the jump (1,2) gives (5,2).
		/// </summary>
		public override List<Square> ValidMovesFrom(Square origin, Board board)
		{
			List<Square> moves = new List<Square>();
			moves.Add(origin.Add(new Square(1, 0)));
			moves.Add(origin.Add(new Square(-1, 0)));
			moves.Add(origin.Add(new Square(0, 1)));
			moves.Add(origin.Add(new Square(0, -1)));
			moves.Add(origin.Add(new Square(1, 2)));
			moves.Add(origin.Add(new Square(2, 1)));
			moves.Add(origin.Add(new Square(2, -1)));
			moves.Add(origin.Add(new Square(1, -2)));
			moves.Add(origin.Add(new Square(-1, -2)));
			moves.Add(origin.Add(new Square(-2, -1)));
			moves.Add(origin.Add(new Square(-2, 1)));
			moves.Add(origin.Add(new Square(-1, 2)));
			// Drops squares off the board and squares held by a known soldier, but keeps unknown
			// occupants as possible attack targets.
			moves.RemoveAll(square => {
				return !board.IsValid(square) || (board.IsOccupied(square) && !board.Get(square).IsUnknown);
			});
			return moves;
		}
		
		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitHawk(this);
		}
	}

	public class Orb : Soldier
	{
		public override bool IsOrb { get { return true; } }

		/// <summary>
		/// The orb never moves.
		/// </summary>
		public override List<Square> ValidMovesFrom(Square origin, Board board)
		{
			return new List<Square>();
		}

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitOrb(this);
		}
	}
}
