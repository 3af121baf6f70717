using UnityEngine;

public class WebURLScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }
    /// <summary>
    /// Button handlers; each opens an external page with Application.OpenURL.
    /// </summary>
    public void btnOne()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }
    public void btnTwo()
    {
        Application.OpenURL("https://www.bing.com");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
