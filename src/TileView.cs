using UnityEngine;
using CYLERIX;

/// <summary>
/// One square of a BoardView. Its GameObject also holds a SpriteRenderer (its color) and a
/// Highlighter (its hover look).
/// </summary>
public class TileView : MonoBehaviour {

	public int row;
	public int column;

	/// <summary>
	/// Set by the BoardView that built this tile.
	/// </summary>
	internal BoardView board;

	private Color color;
	private bool selected;

	void Awake() {
		color = GetComponent<SpriteRenderer>().color;
	}

	public Square Square { get { return new Square(column, row); } }

	/// <summary>
	/// The tile's own color; while selected the renderer shows the selection tint instead.
	/// </summary>
	public Color Color {
		get { return color; }
		set {
			color = value;
			Paint();
		}
	}

	/// <summary>
	/// Set by SoldierView.UpdateOn; null when no soldier stands here.
	/// </summary>
	public SoldierView SoldierView { get; set; }

	public Soldier Soldier { get { return SoldierView == null ? null : SoldierView.Soldier; } }

	public bool IsOccupied { get { return Soldier != null; } }

	public bool Selected {
		get { return selected; }
		set {
			selected = value;
			Paint();
		}
	}

	public void Highlight() {
		GetComponent<Highlighter>().Highlight();
	}

	public void Restore() {
		GetComponent<Highlighter>().Restore();
	}

	private void Paint() {
		GetComponent<SpriteRenderer>().color = selected ? new Color(1.0f, 0.92f, 0.016f, 0.5f) : color;
	}

	private void OnMouseDown() {
		board.Click(Square);
	}

	private void OnMouseEnter() {
		board.Highlight(Square);
	}

	private void OnMouseExit() {
		board.Restore(Square);
	}
}
