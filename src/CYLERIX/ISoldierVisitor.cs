/*
 * Visitor over soldier kinds: Visit accepts any Soldier, and each other method handles one
 * concrete kind and returns a T.
 */
namespace CYLERIX {

	public interface ISoldierVisitor <T> {
	
		T Visit (Soldier s);
		T VisitBomb (Bomb s);
		T VisitBombDefuser (BombDefuser s);
		T VisitHawk (Hawk s);
		T VisitOrb (Orb s);
		T VisitTiger (Tiger s);
		T VisitWizard (Wizard s);
		T VisitGenericSoldier (GenericSoldier s);
		T VisitUnknown (UnknownSoldier s);

	}

}
