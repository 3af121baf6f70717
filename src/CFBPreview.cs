/*
 * Join passes this entry's betID to the shared cfManager so it opens its join window.
 */
using UnityEngine;
using UnityEngine.UI;

public class CFBPreview : MonoBehaviour
{
    public Image playerImg;
    public Image sideImg;
    public Text infoText;
    [HideInInspector] public int betID;

    public void Join()
    {
        Game_Data.gm.cfManager.OpenJoinWindow(betID);
    }
}
