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

	/// <summary>
	/// Moves any number of squares up, down, left or right until the edge or a soldier; it may
	/// end on an unknown soldier, where it stops.
	/// </summary>
	public class Tiger : Soldier
	{
		public override bool IsTiger { get { return true; } }

		public override List<Square> ValidMovesFrom(Square origin, Board board)
		{
			List<Square> moves = new List<Square>();
			foreach (Square step in new Square[] {
				new Square(1, 0),
				new Square(-1, 0),
				new Square(0, 1),
				new Square(0, -1)
			}) {
				Square square = origin.Add(step);
				while (board.IsValid(square)) {
					if (board.IsOccupied(square)) {
						if (board.Get(square).IsUnknown) moves.Add(square);
						break;
					}
					moves.Add(square);
					square = square.Add(step);
				}
			}
			return moves;
		}

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitTiger(this);
		}
	}

	/// <summary>
	/// Uses the move rules of the Soldier base class.
	/// </summary>
	public class Wizard : Soldier
	{
		public override bool IsWizard { get { return true; } }

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitWizard(this);
		}
	}

	/// <summary>
	/// One of the opponent's hidden pieces: this player cannot move it.
	/// </summary>
	public class UnknownSoldier : Soldier
	{
		public override bool IsUnknown { get { return true; } }

		public override List<Square> ValidMovesFrom(Square origin, Board board)
		{
			return new List<Square>();
		}

		public override T Accept<T>(ISoldierVisitor<T> visitor)
		{
			return visitor.VisitUnknown(this);
		}
	}

	/// <summary>
	/// Base of every soldier kind. Board.Put and Board.RemoveAt keep Position and Board.
	/// </summary>
	public abstract class Soldier
	{
		private Square position;
		private Board board;

		/// <summary>
		/// Builds a soldier from the type string that the server sends; an unknown type throws.
		/// </summary>
		public static Soldier WithType(string type)
		{
			switch (type) {
				case "orb": return new Orb();
				case "bomb": return new Bomb();
				case "bombDefuser": return new BombDefuser();
				case "hawk": return new Hawk();
				case "tiger": return new Tiger();
				case "wizard": return new Wizard();
				case "unknown": return new UnknownSoldier();
			}
			// "soldier1" to "soldier9": a generic soldier of that rank.
			if (type != null && type.Length == 8 && type.StartsWith("soldier") && type[7] >= '1' && type[7] <= '9') {
				return new GenericSoldier(type[7] - '0');
			}
			throw new System.ArgumentException("Unknown soldier type: " + type);
		}

		public virtual bool IsBomb { get { return false; } }
		public virtual bool IsBombDefuser { get { return false; } }
		public virtual bool IsGeneric { get { return false; } }
		public virtual bool IsHawk { get { return false; } }
		public virtual bool IsOrb { get { return false; } }
		public virtual bool IsTiger { get { return false; } }
		public virtual bool IsWizard { get { return false; } }
		public virtual bool IsUnknown { get { return false; } }

		public Square Position
		{
			get { return position; }
			set { position = value; }
		}

		public Board Board
		{
			get { return board; }
			set { board = value; }
		}

		public bool IsInBoard(Board board)
		{
			return this.board == board && position != null;
		}

		/// <summary>
		/// One step up, down, left or right, onto the board and not onto a known soldier; an
		/// unknown one (the opponent's) is a target.
		/// </summary>
		public virtual List<Square> ValidMovesFrom(Square origin, Board board)
		{
			List<Square> moves = new List<Square>();
			moves.Add(origin.Add(new Square(1, 0)));
			moves.Add(origin.Add(new Square(-1, 0)));
			moves.Add(origin.Add(new Square(0, 1)));
			moves.Add(origin.Add(new Square(0, -1)));
			moves.RemoveAll(square => {
				return !board.IsValid(square) || (board.IsOccupied(square) && !board.Get(square).IsUnknown);
			});
			return moves;
		}

		/// <summary>
		/// Checked from this soldier's own position on its own board; false when it is off a board.
		/// </summary>
		public bool CanMoveTo(Square square)
		{
			if (board == null || position == null) return false;
			return ValidMovesFrom(position, board).Contains(square);
		}

		public abstract T Accept<T>(ISoldierVisitor<T> visitor);
	}
}
