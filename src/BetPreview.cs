/*
 * Holds UI references for a bet entry, plus a weapon preview array sized ten by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class BetPreview : MonoBehaviour
{
    public Image profileImg;
    public Text betText;
    public Text chanceText;
    [HideInInspector] public string playerName;
    public WPreview[] items = new WPreview[10];
}
