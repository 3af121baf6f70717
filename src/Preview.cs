/*
 * Holds the name label, image and id of one shown item.
 */
using UnityEngine;
using UnityEngine.UI;

public class Preview : MonoBehaviour
{
	public Text objName;
	public Image objImage;
	[HideInInspector]
	public int id;
}
