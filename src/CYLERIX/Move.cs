/*
 * Records one move: the moving soldier and its square, the foe and its square for an attack, the
 * origin and destination, and a nullable attack result. Rotated produces a copy in the other board
 * orientation, or returns the same instance when no rotation is asked for.
 */
using System;

using ObjectExtensions;

namespace CYLERIX
{
	public class Move
	{
		private Soldier soldier;
		private Square soldierPosition;
		private Soldier foe;
		private Square foePosition;
		private Square origin;
		private Square destination;
		private bool? attackSuccessful;

		public Move(Soldier soldier, Square soldierPosition, Soldier foe, Square foePosition,
				Square origin, Square destination, bool? attackSuccessful)
		{
			this.soldier = soldier;
			this.soldierPosition = soldierPosition;
			this.foe = foe;
			this.foePosition = foePosition;
			this.origin = origin;
			this.destination = destination;
			this.attackSuccessful = attackSuccessful;
		}

		public Soldier Soldier
		{
			get { return soldier; }
		}

		public Square SoldierPosition
		{
			get { return soldierPosition; }
		}
		
		public Soldier Foe
		{
			get { return foe; }
		}
		
		public Square FoePosition
		{
			get { return foePosition; }
		}

		public Square Origin
		{
			get { return origin; }
		}

		public Square Destination
		{
			get { return destination; }
		}

		public bool? AttackSuccessful
		{
			get { return attackSuccessful; }
		}

		/// <summary>
		/// An attack is recognised by a foe being present, not by AttackSuccessful.
		/// </summary>
		public bool IsAttack
		{
			get { return foe != null; }
		}

		/// <summary>
		/// Each square goes through IfNotNull with Square.Rotated(boardSize, true). The soldier and
		/// foe references and the attack result are passed into the new Move unchanged.
		/// </summary>
		public Move Rotated(int boardSize, bool condition = true)
		{
			Func<Square, Square> rot = square => square.Rotated(boardSize, true);
			if (condition) {
				return new Move(soldier, soldierPosition.IfNotNull(rot), foe, foePosition.IfNotNull(rot),
						origin.IfNotNull(rot), destination.IfNotNull(rot), attackSuccessful);
			}
			// With condition false the same instance comes back, so Game can pass its rotated flag
			// straight in.
			return this;
		}
	}
}
