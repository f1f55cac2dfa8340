/*
 * Holds one side's soldier list and finds soldiers of each kind by scanning it with their Is
 * flags. FromJSON builds the list from the "soldiers" array of type strings through
 * Soldier.WithType. CreateOpponentFor makes a list of UnknownSoldier of the same length for the
 * hidden other side. Single-piece lookups return the first match or null, and list lookups build a
 * new list on each call.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace CYLERIX
{
	public class Player
	{

		private List<Soldier> soldiers;

		public Player(List<Soldier> soldiers)
		{
			// The list is stored as given, so the caller and Soldiers share the same list.
			this.soldiers = soldiers;
		}

		/// <summary>
		/// A type string that WithType does not recognise throws ArgumentException, so one bad
		/// entry fails the whole player.
		/// </summary>
		public static Player FromJSON(JSONClass json)
		{
			var soldiers = new List<Soldier>();
			foreach (JSONNode sj in json["soldiers"].AsArray) {
				soldiers.Add(Soldier.WithType(sj.Value));
			}
			return new Player(soldiers);
		}

		public static Player CreateOpponentFor(Player player)
		{
			var soldiers = new List<Soldier>();
			for (int i = 0; i < player.Soldiers.Count; i++) {
				soldiers.Add(new UnknownSoldier());
			}
			return new Player(soldiers);
		}

		public List<Soldier> Soldiers
		{
			get { return soldiers; }
		}

		public Orb Orb
		{
			get {
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsOrb) return soldier as Orb;
				}
				return null;
			}
		}

		public List<Bomb> Bombs
		{
			get {
				var bombs = new List<Bomb>();
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsBomb) bombs.Add(soldier as Bomb);
				}
				return bombs;
			}
		}

		public List<BombDefuser> BombDefusers
		{
			get {
				var defusers = new List<BombDefuser>();
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsBombDefuser) defusers.Add(soldier as BombDefuser);
				}
				return defusers;
			}
		}

		public List<GenericSoldier> GenericSoldiers
		{
			get {
				var generics = new List<GenericSoldier>();
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsGeneric) generics.Add(soldier as GenericSoldier);
				}
				return generics;
			}
		}

		public Hawk Hawk
		{
			get {
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsHawk) return soldier as Hawk;
				}
				return null;
			}
		}

		public Tiger Tiger
		{
			get {
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsTiger) return soldier as Tiger;
				}
				return null;
			}
		}

		public Wizard Wizard
		{
			get {
				foreach (Soldier soldier in soldiers) {
					if (soldier.IsWizard) return soldier as Wizard;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the first generic with that rank, or null. The Presets methods pass the result
		/// straight to Board.Put.
		/// </summary>
		public GenericSoldier GenericSoldierWithRank(int rank)
		{
			foreach (Soldier soldier in soldiers) {
				if (!soldier.IsGeneric) continue;
				GenericSoldier generic = soldier as GenericSoldier;
				if (generic != null && generic.Rank == rank) {
					return generic;
				}
			}
			return null;
		}
	}
}
