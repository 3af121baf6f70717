/*
 * Fades a splash image in over 1.5 s and holds it until 3.5 s. It then fades out over a matching
 * 2.5 s wait. Finally it loads loadLevel if the stored consent flag is 1, otherwise GDPRLevel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashFade : MonoBehaviour
{

    public Image splashImage;
    public string GDPRLevel;
    public string loadLevel;

    // Use this for initialization
    IEnumerator Start()
    {
        splashImage.canvasRenderer.SetAlpha(0.0f);
        FadeIn();

        yield return new WaitForSeconds(3.5f);

        FadeOut();

        yield return new WaitForSeconds(2.5f);

        // A missing key reads as 0, so a first run goes to GDPRLevel.
        if (PlayerPrefs.GetInt("GDPRConsent") == 1)
        {
            SceneManager.LoadScene(loadLevel);
        }
        else
        {
            SceneManager.LoadScene(GDPRLevel);
        }
    }
    void FadeIn()
    {
        splashImage.CrossFadeAlpha(1.0f, 1.5f, false);
    }
    void FadeOut()
    {
        splashImage.CrossFadeAlpha(0.0f, 2.5f, false);
    }
}
