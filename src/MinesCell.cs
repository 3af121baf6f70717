/*
 * A grid tile that passes its 1-based index to the mines manager when clicked, and can reset its
 * bomb icon, reward label and colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinesCell : MonoBehaviour
{
	public Text winCoinsText;
	public GameObject bombObj;
	[HideInInspector]
	public int index;

	public void OnClick()
	{
		Game_Data.gm.minesManager.OpenCell(index);
	}

	public void ToDefault()
	{
		bombObj.SetActive(false);
		winCoinsText.gameObject.SetActive(false);
		GetComponent<Image>().color = Game_Data.gm.minesManager.defaultColor;
	}
}
