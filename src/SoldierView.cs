using UnityEngine;
using CYLERIX;

/// <summary>
/// Draws one soldier: on the tile of its position, or hidden while it is off the board.
/// </summary>
public class SoldierView : MonoBehaviour {

	public AudioClip selectSound;

	public Soldier Soldier { get; set; }

	public void UpdateOn(BoardView boardView) {
		if (Soldier.Position != null) {
			TileView tile = boardView.GetTile(Soldier.Position);
			tile.SoldierView = this;
			Vector3 position = tile.transform.position;
			// Slightly in front of the tile so it draws over it.
			transform.position = new Vector3(position.x, position.y, position.z - 0.1f);
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}

	public void PlaySelectSound() {
		AudioManager.Current.FX.PlayOneShot(selectSound);
	}
}
