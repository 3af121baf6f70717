/*
 * Holds UI references for showing one weapon's image, name and cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class CFWPreview : MonoBehaviour
{
    public Image weaponImg;
    public Text weaponName;
    public Text weaponCost;
}
