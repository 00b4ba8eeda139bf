/*
 * Handles clicks on one cell of the 10 by 10 board. It briefly flashes the touch image on every
 * cell in the clicked cell's row and column, then passes the click to the Game component on the
 * Main Camera, except for the corner cells (0,0) and (9,9). G, H and parentGrid are not read here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GridCell : MonoBehaviour {
	public GameObject touchImage;
	public GameObject tower;

	private Game _ga;
	private Game ga{
		get {
			if (_ga == null) {
				_ga = GameObject.Find ("Main Camera").GetComponent<Game>();
			}
			return _ga;
		}
	}

	public int G;
	public int H;
	public int X;
	public int Y;
	
	public GridCell parentGrid;

	void Awake() {
		this.tower = null;
		touchImage.SetActive(false);
		touchImage.transform.localScale = new Vector3 (1, 1, 1);
	}
	
	/// <summary>
	/// Clicks are ignored unless the game is in PLAY; the two corner cells still flash but are
	/// never passed on.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
        if (GameInfo.instance.state != GameState.PLAY)
        {
            return;
        }
		ShowColumnRowImage();
		if (X == 0 && Y == 0) {
			return;
		}

		if (X == 9 && Y == 9) {
			return;
		}

		ga.OnClickGridCell (this);
	}

	/// <summary>
	/// gridArray is indexed row first, so X picks the column and Y the row. The clicked cell is
	/// flashed twice, once by each loop.
	/// </summary>
	void ShowColumnRowImage() {
		//column
		for (int i = 0; i < 10; i++) {
			GameObject go = Game.instance.gridArray[i][X];
			go.GetComponent<GridCell>().ShowImage();
		}
		
		//row
		for (int i =0; i < 10; i++) {
			GameObject go = Game.instance.gridArray[Y][i];
			go.GetComponent<GridCell>().ShowImage();
		}
	}


	public void ShowImage() {
		StartCoroutine (ShowTouchImage ());
	}

	IEnumerator ShowTouchImage() {
		touchImage.SetActive (true);
		yield return new WaitForSeconds(0.15f);
		touchImage.SetActive (false);
		yield return null;
	}

}
