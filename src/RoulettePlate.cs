using UnityEngine;
using UnityEngine.UI;

public class RoulettePlate : MonoBehaviour
{
    public Image plateImg;
    public Text number;
    [HideInInspector] public int numberOfPlate;
    [HideInInspector] public int betType;

    // Start is called before the first frame update
    void Start()
    {
        // Start runs after AddPlate sets numberOfPlate, so the label shows it. Later changes
        // aren't shown.
        number.text = numberOfPlate.ToString();
    }
}
