/*
 * Paints thirteen images, one per symbol, with winColor, loseColor or disableColor for the
 * CurrentSoldier. A visitor picks the table from the soldier's concrete type and the attacking
 * flag. Every Visit method first resets all thirteen images through LoseAll or DisableAll, so no
 * colour from the previous soldier remains. When not attacking, O and B end up disabled in every
 * case. Each Visit method returns null, and the object type parameter only fills the visitor
 * interface.
 */
using CYLERIX;
using UnityEngine;
using UnityEngine.UI;

public class FightMap : MonoBehaviour, ISoldierVisitor<object> {

    public bool attacking; // or defending
    
    public Color winColor;
    public Color loseColor;
    public Color disableColor;
    
    /// <summary>
    /// Each image is painted by the Visit methods below, named after the symbol it stands for.
    /// </summary>
    public Image soldierW;
    public Image soldierO;
    public Image soldierB;
    public Image soldierD;
    public Image soldierH;
    public Image soldierT;
    public Image soldier2;
    public Image soldier4;
    public Image soldier5;
    public Image soldier6;
    public Image soldier7;
    public Image soldier8;
    public Image soldier9;
    
    private Soldier currentSoldier;

    /// <summary>
    /// Assigning repaints at once; null paints every image with disableColor.
    /// </summary>
    public Soldier CurrentSoldier {
        get => currentSoldier;
        set {
            currentSoldier = value;
            UpdateButtons();
        }
    }

    private void UpdateButtons() {
        if (currentSoldier != null) {
            Visit(currentSoldier);
        } else {
            DisableAll();
        }
    }

    private void Win(Image image) {
        image.color = winColor;
    }

    private void Lose(Image image) {
        image.color = loseColor;
    } 

    private void Disable(Image image) {
        image.color = disableColor;
    }

    private void LoseAll() {
        Lose(soldierW);
        Lose(soldierO);
        Lose(soldierB);
        Lose(soldierD);
        Lose(soldierH);
        Lose(soldierT);
        Lose(soldier2);
        Lose(soldier4);
        Lose(soldier5);
        Lose(soldier6);
        Lose(soldier7);
        Lose(soldier8);
        Lose(soldier9);
    }

    private void DisableAll() {
        Disable(soldierW);
        Disable(soldierO);
        Disable(soldierB);
        Disable(soldierD);
        Disable(soldierH);
        Disable(soldierT);
        Disable(soldier2);
        Disable(soldier4);
        Disable(soldier5);
        Disable(soldier6);
        Disable(soldier7);
        Disable(soldier8);
        Disable(soldier9);
    }
    
    /// <summary>
    /// Dispatches through s.Accept and returns its result, which is null for every handler here.
    /// </summary>
    public object Visit(Soldier s) {
        return s.Accept(this);
    }

    /// <summary>
    /// When attacking, a bomb marks nothing. When defending, every image except D, O and B is a
    /// win, with O and B disabled and D left as a loss.
    /// </summary>
    public object VisitBomb(Bomb s) {
        if (attacking) {
            DisableAll();
        } else {
            LoseAll();
            Win(soldierW);
            Win(soldierT);
            Win(soldierH);
            Win(soldier2);
            Win(soldier4);
            Win(soldier5);
            Win(soldier6);
            Win(soldier7);
            Win(soldier8);
            Win(soldier9);
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// Attacking wins on O, B, D, W and 2; defending wins only on W.
    /// </summary>
    public object VisitBombDefuser(BombDefuser s) {
        LoseAll();
        if (attacking) {
            Win(soldierO);
            Win(soldierB);
            Win(soldierD);
            Win(soldierW);
            Win(soldier2);
        } else {
            Win(soldierW);
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// VisitTiger paints exactly the same tables.
    /// </summary>
    public object VisitHawk(Hawk s) {
        LoseAll();
        if (attacking) {
            Win(soldierO);
            Win(soldierD);
            Win(soldierW);
            Win(soldierT);
            Win(soldierH);
            Win(soldier2);
        } else {
            Win(soldierD);
            Win(soldierW);
            Win(soldier2);
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// Attacking disables everything; defending, every image loses apart from the disabled O and B.
    /// </summary>
    public object VisitOrb(Orb s) {
        if (attacking) {
            DisableAll();
        } else {
            LoseAll();
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    public object VisitTiger(Tiger s) {
        LoseAll();
        if (attacking) {
            Win(soldierO);
            Win(soldierD);
            Win(soldierW);
            Win(soldierT);
            Win(soldierH);
            Win(soldier2);
        } else {
            Win(soldierD);
            Win(soldierW);
            Win(soldier2);
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// Attacking wins on O, W and 9; defending has no wins at all.
    /// </summary>
    public object VisitWizard(Wizard s) {
        LoseAll();
        if (attacking) {
            Win(soldierO);
            Win(soldierW);
            Win(soldier9);
        } else {
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// The rank checks fall through, so a higher rank also collects every lower tier. The image for
    /// the soldier's own rank, where one exists, is a win when attacking and a loss when defending.
    /// Rank 6 attacking wins 6, 5, 4, T, H, O, D, W and 2, and loses 7, 8, 9 and B. Defending, it
    /// wins 5, 4, D, W, T, H and 2, while 6 stays a loss.
    /// </summary>
    public object VisitGenericSoldier(GenericSoldier s) {
        LoseAll();
        if (attacking) {
            if (s.Rank >= 9) {
                Win(soldier9);
            }
            if (s.Rank >= 8) {
                Win(soldier8);
            }
            if (s.Rank >= 7) {
                Win(soldier7);
            }
            if (s.Rank >= 6) {
                Win(soldier6);
            }
            if (s.Rank >= 5) {
                Win(soldier5);
            }
            if (s.Rank >= 4) {
                Win(soldierT);
                Win(soldierH);
                Win(soldier4);
            }
            if (s.Rank >= 2) {
                Win(soldierO);
                Win(soldierD);
                Win(soldierW);
                Win(soldier2);
            }
        } else {
            if (s.Rank >= 9) {
                Win(soldier8);
            }
            if (s.Rank >= 8) {
                Win(soldier7);
            }
            if (s.Rank >= 7) {
                Win(soldier6);
            }
            if (s.Rank >= 6) {
                Win(soldier5);
            }
            if (s.Rank >= 5) {
                Win(soldier4);
            }
            if (s.Rank >= 4) {
                Win(soldierD);
                Win(soldierW);
                Win(soldierT);
                Win(soldierH);
                Win(soldier2);
            }
            if (s.Rank >= 2) {
                Win(soldierW);
            }
            Disable(soldierO);
            Disable(soldierB);
        }
        return null;
    }

    /// <summary>
    /// Unknown soldiers disable every image in both modes.
    /// </summary>
    public object VisitUnknown(UnknownSoldier s) {
        DisableAll();
        return null;
    }

}
