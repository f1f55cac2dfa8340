/*
 * Holds one player's view of a match: the board, both players, whose turn it is, the winner and
 * the move history. Move checks a local move against the board, applies it, hands the turn over,
 * raises Updated and then reports the move to the client. Update applies state coming from the
 * client: it rebuilds the board from initial positions, replays moves, sets turn and winner, and
 * raises Updated. Squares pass through Rotated with the rotated flag in both directions between
 * the game and the client.
 */
using System;
using System.Collections.Generic;

namespace CYLERIX
{
	public class Game
	{

		/// <summary>
		/// Starts with an empty handler, so Updated() can be raised without a null check.
		/// </summary>
		public event Action Updated = () => {};

		private List<Move> history = new List<Move>();
		private bool rotated;
		private Player player, opponent;
		private Board board;
		private Client client;
		private Player turn, winner;
		/// <summary>
		/// A local Move sets this. Update resets it to null so that the getter falls back to the
		/// last history move.
		/// </summary>
		private Square[] lastChangedSquares;

		public Game(bool rotated, Player player, Player opponent, Board board, Client client)
		{
			this.rotated = rotated;
			this.player = player;
			this.opponent = opponent;
			this.board = board;
			this.client = client;
		}

		public void Surrender()
		{
			client.Surrender(this);
		}

		public Player Player
		{
			get { return player; }
		}

		public Player Opponent
		{
			get { return opponent; }
		}

		public Board Board
		{
			get { return board; }
			set { board = value; }
		}

		public Player Turn
		{
			get { return turn; }
		}

		public Player Winner
		{
			get { return winner; }
		}

		public Move LastMove
		{
			get { return history.Count > 0 ? history[history.Count - 1] : null; }
		}

		public bool IsOver
		{
			get { return winner != null; }
		}

		public Square[] LastChangedSquares
		{
			get
			{
				// After a local move from (1, 2) to (1, 3) this returns those two squares. After
				// an Update it returns the last move's origin and destination, or an empty array
				// when there is no history.
				if (lastChangedSquares == null) {
					Move lastMove = LastMove;
					if (lastMove == null) {
						return new Square[] {};
					}
					return new Square[] {lastMove.Origin, lastMove.Destination};
				}
				return lastChangedSquares;
			}
		}
		public void Ready()
		{
			var dict = new Dictionary<Soldier, Square>();
			foreach (Soldier s in player.Soldiers) {
				dict[s] = s.Position.Rotated(board.Size, rotated);
			}
			client.SetupBoard(this, dict);
		}

		/// <summary>
		/// Returns silently if either square is off the board, the origin is empty, or the soldier
		/// cannot reach the target. Otherwise the attack callback runs when the target held a
		/// piece, which is removed first, and validMove runs when it did not.
		/// </summary>
		public void Move(Square from, Square to, Action validMove, Action attack)
		{
			if (!board.IsValid(from) || !board.IsValid(to)) {
				return;
			}
			Soldier soldier = board.Get(from);
			if (soldier == null || !soldier.CanMoveTo(to)) {
				return;
			}
			if (board.IsOccupied(to)) {
				board.RemoveAt(to);
				attack();
			} else {
				validMove();
			}

			board.RemoveAt(from);
			board.Put(soldier, to);
			turn = opponent;
			lastChangedSquares = new Square[] {from, to};
			Updated();

			// The squares are converted back through Rotated before they are sent, and only after
			// Updated has fired.
			client.Move(this, from.Rotated(board.Size, rotated), to.Rotated(board.Size, rotated));
		}

		/// <summary>
		/// An empty dictionary or list leaves that part unchanged. A null playerTurn keeps the
		/// current turn, but a null playerWinner clears the winner.
		/// </summary>
		public void Update(Dictionary<Soldier, Square> initialPositions, List<Move> moveHistory, Move lastMove, bool? playerTurn, bool? playerWinner)
		{
			if (initialPositions.Count > 0) {
				board.Clear();
				foreach (var kv in initialPositions) {
					// Soldiers with no square are left off the board.
					if (kv.Value == null) continue;
					board.Put(kv.Key, kv.Value.Rotated(board.Size, rotated));
				}
			}
			if (moveHistory.Count > 0) {
				// A non-empty history replaces the stored one, and every move is replayed onto the
				// current board, which is not cleared unless initial positions came too.
				history.Clear();
				lastChangedSquares = null;
				foreach (Move move in moveHistory) {
					Apply(move.Rotated(board.Size, rotated));
				}
			} else if (lastMove != null) {
				Apply(lastMove.Rotated(board.Size, rotated));
				lastChangedSquares = null;
			}

			if (playerTurn != null) {
				turn = playerTurn.Value ? player : opponent;
			}
			if (playerWinner != null) {
				winner = playerWinner.Value ? player : opponent;
			} else {
				winner = null;
			}
			Updated();
		}

		private void Apply(Move move)
		{
			// The board and the history change together, so LastMove always describes the board's
			// latest change.
			board.Apply(move);
			history.Add(move);
		}

	}
}
