/*
 * Builds the scene object for a soldier. Each Visit method maps one soldier kind to one of the
 * prefab fields and returns a fresh Instantiate copy of it, and SoldierViewFor then attaches the
 * soldier to that copy. A generic soldier picks its prefab by rank, and an unknown soldier or a
 * rank outside 1 to 9 gets the foe prefab.
 */
using UnityEngine;
using CYLERIX;

public class SoldierViewCreator : MonoBehaviour, ISoldierVisitor <SoldierView> {

	public SoldierView soldierB;
	public SoldierView soldierO;
	public SoldierView soldierW;
	public SoldierView soldierD;
	public SoldierView soldierT;
	public SoldierView soldierH;
	public SoldierView soldier1;
	public SoldierView soldier2;
	public SoldierView soldier3;
	public SoldierView soldier4;
	public SoldierView soldier5;
	public SoldierView soldier6;
	public SoldierView soldier7;
	public SoldierView soldier8;
	public SoldierView soldier9;
	public SoldierView foe;

	public SoldierView SoldierViewFor (Soldier soldier) {
		// Every call creates a new instance, so each soldier passed in gets its own view, which
		// the caller then owns.
		SoldierView view = Visit (soldier);
		view.Soldier = soldier;
		return view;
	}

	public SoldierView Visit (Soldier s) {
		// The soldier's Accept is handed this creator, and the soldier's type selects which of the
		// typed Visit methods runs.
		return s.Accept <SoldierView> (this);
	}

	public SoldierView VisitBomb (Bomb s) {
		return Instantiate (soldierB);
	}

	public SoldierView VisitBombDefuser (BombDefuser s) {
		return Instantiate (soldierD);
	}

	public SoldierView VisitHawk (Hawk s) {
		return Instantiate (soldierH);
	}

	public SoldierView VisitOrb (Orb s) {
		return Instantiate (soldierO);
	}

	public SoldierView VisitTiger (Tiger s) {
		return Instantiate (soldierT);
	}

	public SoldierView VisitWizard (Wizard s) {
		return Instantiate (soldierW);
	}

	public SoldierView VisitGenericSoldier (GenericSoldier soldier) {
		switch (soldier.Rank) {
			case 1: return Instantiate (soldier1);
			case 2: return Instantiate (soldier2);
			case 3: return Instantiate (soldier3);
			case 4: return Instantiate (soldier4);
			case 5: return Instantiate (soldier5);
			case 6: return Instantiate (soldier6);
			case 7: return Instantiate (soldier7);
			case 8: return Instantiate (soldier8);
			case 9: return Instantiate (soldier9);
			default: return Instantiate (foe);
		}
	}

	public SoldierView VisitUnknown (UnknownSoldier s) {
		return Instantiate (foe);
	}
}
