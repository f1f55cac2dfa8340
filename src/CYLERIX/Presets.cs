/*
 * Static setups that place the current player's soldiers in rows 0 to 2 of the game's board, plus
 * saving and loading such a layout as JSON. Random, Defensive, Deceiver and Offensive clear the
 * board first. They put chosen soldiers at computed squares, then fill the rest by drawing random
 * squares until a free one turns up. Save and Load pair file entries with soldiers only by their
 * index in Player.Soldiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CollectionExtensions;
using ObjectExtensions;

using SimpleJSON;

namespace CYLERIX
{
	public class Presets
	{
		public Presets()
		{
		}

		/// <summary>
		/// A fixed layout with no randomness that puts the orb, wizard, tiger and hawk at columns
		/// 9, 8, 6 and 4 of row 0. It does not clear the board first.
		/// </summary>
		public static void Startup(Game currentGame)
		{
			Player currentPlayer = currentGame.Player;
			Board board = currentGame.Board;

			board.Put(currentPlayer.Orb, new Square(9, 0));
			board.Put(currentPlayer.Wizard, new Square(8, 0));
			board.Put(currentPlayer.Tiger, new Square(6, 0));
			board.Put(currentPlayer.Hawk, new Square(4, 0));
			foreach (GenericSoldier generic in currentPlayer.GenericSoldiers) {
				// Each generic goes into row 2 at the column equal to its rank, with ranks below 3
				// raised to column 3: rank 7 goes to (7, 2) and rank 2 to (3, 2).
				int column = generic.Rank > 3 ? generic.Rank : 3;
				board.Put(generic, new Square(column, 2));
			}

			// Bombs take columns 0, 1, 2 and onward of row 0 in list order. The counter is then
			// reset so the defusers also start at column 0, in row 2.
			int w = 0;
			foreach (Bomb bomb in currentPlayer.Bombs) {
				board.Put(bomb, new Square(w++, 0));
			}
			w = 0;
			foreach (BombDefuser defuser in currentPlayer.BombDefusers) {
				board.Put(defuser, new Square(w++, 2));
			}
		}

		/// <summary>
		/// Range with int arguments excludes its maximum, so columns run from 0 to boardSize - 1
		/// and rows from 0 to 2. The draw repeats until a square is free, so every soldier needs a
		/// free square left in those three rows or the loop never ends.
		/// </summary>
		public static void Random(Game currentGame)
		{
			Player currentPlayer = currentGame.Player;
			Board board = currentGame.Board;
			int boardSize = currentGame.Board.Size;

			board.Clear();

			foreach (Soldier soldier in currentPlayer.Soldiers) {
				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = UnityEngine.Random.Range(0, 3);
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}
		}

		/// <summary>
		/// Indexes bombs 0 to 2 and defusers 0 and 1, and looks up generics of ranks 2 and 4
		/// through 9, so fewer bombs or defusers makes the indexing throw.
		/// </summary>
		public static void Defensive(Game currentGame)
		{
			Player currentPlayer = currentGame.Player;
			Board board = currentGame.Board;
			int boardSize = currentGame.Board.Size;

			board.Clear();

			// set the orb
			var orbPosition = new Square(UnityEngine.Random.Range(1, boardSize - 1), 0);
			// The orb's column is drawn from 1 to boardSize - 2 so that the bombs at column - 1
			// and column + 1 stay on the board. With size 10 and a draw of 4, the orb is at (4, 0)
			// and the bombs are at (3, 0), (4, 1) and (5, 0).
			board.Put(currentPlayer.Orb, orbPosition);

			// set the bombs in an square shape around the orb
			var bombs = currentPlayer.Bombs;
			board.Put(bombs[0], new Square(orbPosition.Column - 1, orbPosition.Row));
			board.Put(bombs[1], new Square(orbPosition.Column, orbPosition.Row + 1));
			board.Put(bombs[2], new Square(orbPosition.Column + 1, orbPosition.Row));

			// set the other known "generic" soldiers in front of the row of bombs
			if (UnityEngine.Random.value > 0.5f) {
				// Random.value above 0.5 puts rank 8 on the left front diagonal, (3, 1) in that
				// example, and rank 9 on the right, (5, 1). Otherwise the two swap.
				board.Put(currentPlayer.GenericSoldierWithRank(8), new Square(orbPosition.Column - 1, orbPosition.Row + 1));
				board.Put(currentPlayer.GenericSoldierWithRank(9), new Square(orbPosition.Column + 1, orbPosition.Row + 1));
			} else {
				board.Put(currentPlayer.GenericSoldierWithRank(9), new Square(orbPosition.Column - 1, orbPosition.Row + 1));
				board.Put(currentPlayer.GenericSoldierWithRank(8), new Square(orbPosition.Column + 1, orbPosition.Row + 1));
			}

			// place a random rank5, a tiger, and hawk somewhere in the first row as a distraction
			foreach (var soldier in new Soldier[] {
				currentPlayer.GenericSoldierWithRank(5),
				currentPlayer.Tiger,
				currentPlayer.Hawk
			}) {
				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = 0;
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}

			// distribute all remaining soldiers randomly in third row
			var defusers = currentPlayer.BombDefusers;
			foreach (var soldier in new Soldier[] {
				defusers[0],
				defusers[1],
				currentPlayer.GenericSoldierWithRank(2),
				currentPlayer.GenericSoldierWithRank(4),
				currentPlayer.GenericSoldierWithRank(6),
				currentPlayer.GenericSoldierWithRank(7),
				currentPlayer.Wizard
			}) {
				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = 2;
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}
		}

		/// <summary>
		/// Row 1 receives only generic 4 and two shuffled leftover soldiers; everything else lands
		/// in rows 0 and 2.
		/// </summary>
		public static void Deceiver(Game currentGame)
		{
			Player currentPlayer = currentGame.Player;
			Board board = currentGame.Board;
			int boardSize = currentGame.Board.Size;

			board.Clear();

			// set generic 2 somewhere in first row
			Square generic2Pos = new Square(UnityEngine.Random.Range(1, boardSize - 1), 0);
			// As in Defensive, the column comes from 1 to boardSize - 2 so that both defusers
			// beside it fit on the board.
			board.Put(currentPlayer.GenericSoldierWithRank(2), generic2Pos);

			// set the bomb defusers and the generic 4 around the generic 2
			var defusers = currentPlayer.BombDefusers;
			board.Put(defusers[0], new Square(generic2Pos.Column - 1, generic2Pos.Row));
			board.Put(currentPlayer.GenericSoldierWithRank(4), new Square(generic2Pos.Column, generic2Pos.Row + 1));
			board.Put(defusers[1], new Square(generic2Pos.Column + 1, generic2Pos.Row));

			// place other random soldiers (orb, tiger, hawk) in first row as a distraction
			foreach (var soldier in new Soldier[] {
				currentPlayer.Orb,
				currentPlayer.Tiger,
				currentPlayer.Hawk
			}) {
				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = 0;
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}

			// put the generic9 in front of orb in third row
			do {
				// Range(-1, 2) yields -1, 0 or 1, so generic 9 aims at the orb's column or one
				// beside it. It is put down only on a free square, and the loop repeats until
				// IsInBoard shows it placed.
				int column = currentPlayer.Orb.Position.Column + UnityEngine.Random.Range(-1, 2);
				int row = 2;
				Square square = new Square(column, row);
				if (!board.IsOccupied(square)) {
					board.Put(currentPlayer.GenericSoldierWithRank(9), square);
				}
			} while (!currentPlayer.GenericSoldierWithRank(9).IsInBoard(board));

			// fill in otherwise empty squares with remaining soldiers
			var remainingSoldiers = new List<Soldier>();
			foreach (Soldier soldier in currentPlayer.Soldiers) {
				if (soldier.IsInBoard(board)) continue;
				remainingSoldiers.Add(soldier);
			}
			remainingSoldiers.Shuffle();
			// After Shuffle, the first two remaining soldiers fill generic 2's front diagonals,
			// for example (3, 1) and (5, 1) when generic 2 is at (4, 0). At least two soldiers
			// must remain or the indexing throws.
			board.Put(remainingSoldiers[0], new Square(generic2Pos.Column - 1, generic2Pos.Row + 1));
			board.Put(remainingSoldiers[1], new Square(generic2Pos.Column + 1, generic2Pos.Row + 1));
			foreach (Soldier soldier in remainingSoldiers) {
				if (soldier.IsInBoard(board)) continue;

				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = 2;
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}
		}

		/// <summary>
		/// The back corners, two column pairs of row 2 and four squares of row 1 are chosen here;
		/// every other soldier is drawn at random into row 2.
		/// </summary>
		public static void Offensive(Game currentGame)
		{
			Player currentPlayer = currentGame.Player;
			Board board = currentGame.Board;
			int boardSize = currentGame.Board.Size;

			board.Clear();

			// put the generic 2, generic 4, orb, and bombs in the first two rows of the corners
			var bombs = currentPlayer.Bombs;
			Soldier[] corner = new Soldier[] {
				currentPlayer.Orb,
				bombs[0],
				bombs[1],
				bombs[2],
				currentPlayer.GenericSoldierWithRank(4),
				currentPlayer.GenericSoldierWithRank(2)
			};
			// In list order the orb lands at (0, 0) and generic 2 at (boardSize - 1, 0). Reverse,
			// taken when Random.value is above 0.5, swaps every slot, so generic 2 goes to (0, 0)
			// and the orb to (boardSize - 1, 0).
			if (UnityEngine.Random.value > 0.5f) {
				Array.Reverse(corner);
			}
			board.Put(corner[0], new Square(0, 0));
			board.Put(corner[1], new Square(1, 0));
			board.Put(corner[2], new Square(0, 1));
			board.Put(corner[3], new Square(boardSize - 1, 1));
			board.Put(corner[4], new Square(boardSize - 2, 0));
			board.Put(corner[5], new Square(boardSize - 1, 0));

			// set the remaining important soldiers protecting the orb
			Soldier[][] important = new Soldier[][] {
				new Soldier[] {
					currentPlayer.GenericSoldierWithRank(7),
					currentPlayer.GenericSoldierWithRank(9)
				},
				new Soldier[] {
					currentPlayer.Wizard,
					currentPlayer.GenericSoldierWithRank(8)
				}
			};
			// The column numbers are fixed rather than derived from boardSize. Only the first two
			// pairs after the outer Shuffle are used, one for each group in important, and Shuffle
			// on each pair decides which member takes which column.
			int[][] columnsForImportant = new int[][] {
				new int[] {0, 1},
				new int[] {4, 5},
				new int[] {8, 9}
			};
			columnsForImportant.Shuffle();
			for (int i = 0; i < important.Length; i++) {
				Soldier[] importantOfIndex = important[i];
				int[] columnsOfIndex = columnsForImportant[i];

				columnsOfIndex.Shuffle();
				for (int j = 0; j < importantOfIndex.Length; j++) {
					board.Put(importantOfIndex[j], new Square(columnsOfIndex[j], 2));
				}
			}

			// put remaining soldiers at random positions in the third row
			var remainingSoldiers = new List<Soldier>();
			foreach (Soldier soldier in currentPlayer.Soldiers) {
				if (soldier.IsInBoard(board)) continue;
				remainingSoldiers.Add(soldier);
			}
			remainingSoldiers.Shuffle();
			foreach (Soldier soldier in remainingSoldiers) {
				if (soldier.IsInBoard(board)) continue;

				Square square = null;
				do {
					int column = UnityEngine.Random.Range(0, boardSize);
					int row = 2;
					square = new Square(column, row);
				} while (board.IsOccupied(square));
				board.Put(soldier, square);
			}

			// move some soldiers of the third row one row back
			board.Get(new Square(2, 2)).IfNotNull(s => {
				// Whatever landed on (2, 2), (7, 2), (3, 2) or (6, 2) is taken off and put one row
				// back at (1, 1), (8, 1), (3, 1) and (6, 1) respectively. An empty square gives
				// null and is skipped.
				board.Remove(s);
				board.Put(s, new Square(1, 1));
			});
			board.Get(new Square(7, 2)).IfNotNull(s => {
				board.Remove(s);
				board.Put(s, new Square(8, 1));
			});
			board.Get(new Square(3, 2)).IfNotNull(s => {
				board.Remove(s);
				board.Put(s, new Square(3, 1));
			});
			board.Get(new Square(6, 2)).IfNotNull(s => {
				board.Remove(s);
				board.Put(s, new Square(6, 1));
			});
		}

		/// <summary>
		/// Writes a "board" array with one object per soldier, in Player.Soldiers order, holding
		/// "col" and "row" as strings. Every soldier therefore needs a Position.
		/// </summary>
		public static void Save(Game game, string path)
		{
			var root = new JSONClass();

			var boardJ = new JSONArray();
			foreach (Soldier soldier in game.Player.Soldiers) {
				var soldierJ = new JSONClass();
				soldierJ["col"] = soldier.Position.Column.ToString();
				soldierJ["row"] = soldier.Position.Row.ToString();
				boardJ.Add(soldierJ);
			}

			root["board"] = boardJ;

			root.SaveToFile(path);
		}

		/// <summary>
		/// Clears the board, then puts Player.Soldiers[i] at the column and row of the i-th entry,
		/// with AsInt reading the string numbers. The file must list no more entries than the
		/// player has soldiers, and any soldier without an entry stays off the board.
		/// </summary>
		public static void Load(Game game, string path)
		{
			var file = JSONNode.LoadFromFile(path);

			var root = file.AsObject;

			var boardA = root["board"].AsArray;

			int i = 0;
			Player player = game.Player;
			Board board = game.Board;
			board.Clear();
			foreach (JSONNode soldierNode in boardA) {
				var soldierJ = soldierNode.AsObject;
				int row = soldierJ["row"].AsInt;
				int column = soldierJ["col"].AsInt;
				board.Put(player.Soldiers[i++], new Square(column, row));
			}
		}
	}
}
