using UnityEngine;
using System;
using CYLERIX;

/// <summary>
/// A size x size grid of tiles built from tilePrefab in Start; each tile raises the board's events
/// for its own square.
/// </summary>
public class BoardView : MonoBehaviour {

	public TileView tilePrefab;
	public int size = 10;
	public float tileSize = 1;

	public event Action<Square> OnClick = square => {};
	public event Action<Square> OnHighlight = square => {};
	public event Action<Square> OnRestore = square => {};

	private TileView[,] tiles;

	void Start() {
		tiles = new TileView[size, size];
		for (int row = 0; row < size; row++) {
			for (int col = 0; col < size; col++) {
				TileView tile = Instantiate(tilePrefab);
				tile.transform.SetParent(transform);
				tile.transform.position = new Vector3(col * tileSize, row * tileSize, 0);
				tile.name = "Tile " + col + " " + row;
				tile.row = row;
				tile.column = col;
				tile.board = this;
				tiles[col, row] = tile;
			}
		}
	}

	public void ForEachTile(Action<TileView> action) {
		for (int row = 0; row < size; row++) {
			for (int col = 0; col < size; col++) {
				action(tiles[col, row]);
			}
		}
	}

	/// <summary>
	/// Null for squares off the board.
	/// </summary>
	public TileView GetTile(Square square) {
		if (square.Column < 0 || square.Column >= size || square.Row < 0 || square.Row >= size) {
			return null;
		}
		return tiles[square.Column, square.Row];
	}

	internal void Click(Square square) {
		OnClick(square);
	}

	internal void Highlight(Square square) {
		OnHighlight(square);
	}

	internal void Restore(Square square) {
		OnRestore(square);
	}
}
