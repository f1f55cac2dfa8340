/*
 * Keeps a square grid of soldiers in a flat array and keeps each soldier's Position and Board in
 * step with the array as soldiers are placed, removed or moved. Put and RemoveAt are the only
 * methods that write the array; Remove, Clear and Apply go through them. Apply clears a move's
 * origin and destination before placing the foe and the soldier, so that Put's occupancy check
 * passes. Print and ForEachTile read the grid through Get.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

using ObjectExtensions;

namespace CYLERIX {
    public class Board {
        private int size;
        /// <summary>
        /// Length is size*size and the array is laid out row by row (see IndexOf); a null entry
        /// means an empty square.
        /// </summary>
        private Soldier[] squares;
        
        public Board(int size) {
            this.size = size;
            squares = new Soldier[size * size];
        }
        
        public int Size { get { return this.size; } }

        public List<Soldier> Soldiers {
            get {
                var list = new List<Soldier>();
                for (int i = 0; i < squares.Length; i++) {
                    var soldier = squares[i];
                    if (soldier != null)
                        list.Add(soldier);
                }
                return list;
            }
        }
        
        public Soldier Get(Square square) {
            // Off-board squares give null just like empty ones, so IsOccupied is false for them.
            if (!IsValid(square))
                return null;
            else
                return squares[IndexOf(square)];            
        }
        
        public void Put(Soldier soldier, Square square) {
            // An invalid or occupied target makes Put do nothing, with no error and no change to
            // the soldier.
            if (!IsValid(square) || IsOccupied(square)) return;
            squares[IndexOf(square)] = soldier;
            soldier.Position = square;
            soldier.Board = this;
        }
        
        public void RemoveAt(Square square) {
            var soldier = Get(square);
            if (soldier == null) return;
            soldier.Position = null;
            soldier.Board = null;
            squares[IndexOf(square)] = null;
        }

        public void Remove(Soldier soldier) {
            // Only acts when the soldier reports being on this board and has a position, so a
            // soldier off the board is ignored.
            if (soldier.IsInBoard(this) && soldier.Position != null)
                RemoveAt(soldier.Position);
        }

        public bool IsOccupied(Square square) {
            return this.Get(square) != null;
        }
        
        public bool IsValid(Square square) {
            return square.Column >= 0 && square.Column < size &&
                    square.Row >= 0 && square.Row < size;
        }
        
        private int IndexOf(Square square) {
            // Row-major index, for example size 8, Column 3, Row 2 gives 3 + 2*8 = 19.
            return square.Column + (square.Row * size);
        }

        public string Print() {
            var ret = new StringBuilder();
            // Bombs, defusers, orbs, hawks, tigers and wizards print as one letter, other generic
            // soldiers as their rank, and anything else as "?".
            var visitor = SoldierVisitor<string>.Default("?").Bomb("B").BombDefuser("D").Orb("O").Hawk("H").Tiger("T").Wizard("W").GenericSoldier(s => s.Rank.ToString());
            // Rows are emitted from size-1 down to 0, so row 0 is the last text line; columns go
            // left to right, and empty squares print as "-".
            for (int r = size-1; r >= 0; r--) {
                for (int c = 0; c < size; c++) {
                    var square = new Square(c,r);
                    var soldier = Get(square);
                    if (soldier != null) {
                        ret.Append(visitor.Visit(soldier));
                    } else {
                        ret.Append("-");
                    }
                }
                ret.AppendLine();
            }
            return ret.ToString();
        }

        public void ForEachTile (Action<Square, Soldier> callback) {
            // Visits column by column, and within a column from row 0 upward; empty squares are
            // passed with a null soldier.
            for (int c = 0; c < size; c++) {
                for (int r = 0; r < size; r++) {
                    var square = new Square(c,r);
                    var soldier = Get(square);
                    callback (square, soldier);
                }
            }
        }

        public void Clear () {
            for (int c = 0; c < size; c++) {
                for (int r = 0; r < size; r++) {
                    var square = new Square(c,r);
                    RemoveAt (square);
                }
            }
        }

        public void Apply(Move move) {
            // Both squares are emptied first so the Put calls below are not refused because a
            // square is still occupied.
            RemoveAt(move.Origin);
            RemoveAt(move.Destination);
            move.Foe.IfNotNull(foe => {
                Remove(foe);
                // A foe with no FoePosition is removed and not put back, so it leaves the board.
                move.FoePosition.IfNotNull(pos => {
                    Put(foe, pos);
                });
            });
            move.Soldier.IfNotNull(soldier => {
                Remove(soldier);
                move.SoldierPosition.IfNotNull(pos => {
                    Put(soldier, pos);
                });
            });
        }
     }

}
