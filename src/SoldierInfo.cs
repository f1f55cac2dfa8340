/*
 * Shows one soldier in a side panel as a picture, a short symbol and a translatable description,
 * and hands the same soldier to the attacking and defending fight maps. Three SoldierVisitor
 * chains built in Start map each soldier kind to its sprite, its symbol text and the code that
 * writes its description. Assigning CurrentSoldier redraws everything through UpdateGUI, and
 * because the visitors are created only in Start, UpdateGUI depends on Start having run first. A
 * null soldier gets the noSoldier sprite, a hidden symbol and a fixed title line in the
 * description.
 */
using UnityEngine;
using UnityEngine.UI;
using NLTExtensions;
using CYLERIX;

public class SoldierInfo : MonoBehaviour {

	public Image pic;
	public GameObject symbol;
	public Text description;

	public FightMap attackingMap;
	public FightMap defendingMap;

	public Sprite noSoldier;
	public Sprite soldierB;
	public Sprite soldierO;
	public Sprite soldierW;
	public Sprite soldierD;
	public Sprite soldierT;
	public Sprite soldierH;
	public Sprite soldier2;
	public Sprite soldier4;
	public Sprite soldier5;
	public Sprite soldier6;
	public Sprite soldier7;
	public Sprite soldier8;
	public Sprite soldier9;
	public Sprite soldierU;

	Soldier currentSoldier;

	SoldierVisitor<object> descriptionVisitor;
	SoldierVisitor<string> symbolVisitor;
	SoldierVisitor<Sprite> picVisitor;

	void Start() {
		InitializeDescriptionVisitor ();
		InitializeSymbolVisitor ();
		InitializePicVisitor ();
		UpdateGUI ();
	}

	public Soldier CurrentSoldier {
		set {
			currentSoldier = value;
			UpdateGUI();
		}

		get {
			return currentSoldier;
		}
	}

	void InitializeDescriptionVisitor() {
		// The three placeholders are the name, the rank and the ability text.
		string soldierDescription = "<b>Name:</b> <i>{0}</i>\n<b>Rank:</b> {1}\n{2}";
		// These handlers are run for their effect on description and all return null; the Default
		// handler does nothing, so a kind with no handler leaves the previous text showing.
		descriptionVisitor = SoldierVisitor <object>.Default ((ign) => {
			return null;
		}).UnknownSoldier ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Shadow", "Unknown", "An enemy disguised as shadow to confuse and deceive."));
			return null;
		}).Orb ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Orb", "Not applicable", "Stationary. It doesn't move or attack. If any soldier attacks it the game ends."));
			return null;
		}).Bomb ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Bomb", "Not applicable", "Stationary. It doesn't move or attack. If attacked by any soldier (except the defuser) it explodes, eliminating both itself and the attacker."));
			return null;
		}).BombDefuser ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Defuser", 2, "It's the only soldier that can deactivate bombs."));
			return null;
		}).Hawk ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Hawk", 3, "It's the only unit that can jump over other soldiers."));
			return null;
		}).Tiger ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Tiger", 3, "It's the only unit that can move several squares either vertically or horizontally."));
			return null;
		}).Wizard ((ign) => {
			description.TranslatableText (string.Format (soldierDescription, "Wizard", 1, "It can defeat Soldier 9 (but only if the wizard is the attacker)."));
			return null;
		}).GenericSoldier ((soldier) => {
			string specialCondition = "Soldier {0}";
			string power;
			// Ranks 2 and 9 get their own ability text; any other rank uses the plain line.
			switch (soldier.Rank) {
				case 2: power = "Weakest soldier. If attacking, it defeats soldiers of rank {0} or lower."; break;
				case 9: power = "Strongest soldier. If attacking, it defeats soldiers of rank {0} or lower."; break;
				default: power = "If attacking, it defeats soldiers of rank {0} or lower."; break;
			}
			// The name, rank and ability are filled with text that still holds literal {0}
			// placeholders, and TranslatableText receives the rank as its argument; for rank 5 the
			// ability line reads 'If attacking, it defeats soldiers of rank {0} or lower.' before
			// that step.
			description.TranslatableText (string.Format (soldierDescription, specialCondition, "{0}", power), soldier.Rank);
			return null;
		});
	}

	void InitializeSymbolVisitor() {
		// UnknownSoldier has no entry here, so it gets the Default '?'; a generic soldier shows
		// its rank number, so rank 7 shows '7'.
		symbolVisitor = SoldierVisitor <string>.Default ("?")
			.Orb ("O")
			.Bomb ("B")
			.BombDefuser ("D")
			.Hawk ("H")
			.Tiger ("T")
			.Wizard ("W")
			.GenericSoldier (soldier => soldier.Rank.ToString ());
	}

	void InitializePicVisitor() {
		picVisitor = SoldierVisitor<Sprite>.Default (s => null)
			.UnknownSoldier (soldierU)
			.Orb (soldierO)
			.Bomb (soldierB)
			.BombDefuser (soldierD)
			.Hawk (soldierH)
			.Tiger (soldierT)
			.Wizard (soldierW)
			.GenericSoldier (soldier => {
				Sprite pic = null;
				// Only ranks 2 and 4 to 9 have sprites; rank 1, rank 3 or any other value leaves
				// pic null, so the Image is given no sprite.
				switch (soldier.Rank) {
					case 2: pic = soldier2; break;
					case 4: pic = soldier4; break;
					case 5: pic = soldier5; break;
					case 6: pic = soldier6; break;
					case 7: pic = soldier7; break;
					case 8: pic = soldier8; break;
					case 9: pic = soldier9; break;
				}
				return pic;
			});
	}

	void UpdateGUI() {
		// The fight maps are updated first, and they receive the soldier even when it is null.
		attackingMap.CurrentSoldier = currentSoldier;
		defendingMap.CurrentSoldier = currentSoldier;
		UpdatePic ();
		UpdateDescription ();
		UpdateSymbol ();
	}

	private void UpdatePic() {
		if (currentSoldier != null) {
			pic.sprite = picVisitor.Visit (currentSoldier);
		} else {
			pic.sprite = noSoldier;
		}
	}

	private void UpdateDescription() {
		if (currentSoldier != null) {
			descriptionVisitor.Visit (currentSoldier);
		} else {
			description.text = "<b>Wizards of Lezama</b>. Early alpha\n<i>by QuaviNia</i>";
		}
	}

	private void UpdateSymbol() {
		if (currentSoldier != null) {
			symbol.SetActive (true);
			string symbolText = symbolVisitor.Visit (currentSoldier);
			// Every Text under symbol gets the same string, so a bomb shows 'B' in each of them.
			foreach (var textO in symbol.GetComponentsInChildren <Text>()) {
				textO.text = symbolText;
			}
		} else {
			symbol.SetActive (false);
		}
	}
}
