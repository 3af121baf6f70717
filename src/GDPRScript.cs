/*
 * Asks the player for consent when the scene starts and stores the answer under "GDPRConsent" in
 * PlayerPrefs. Yes stores 1 and loads the scene named by loadLevel. No stores 0 and swaps to the
 * explanation panel, which offers going back, quitting or opening the privacy page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GDPRScript : MonoBehaviour {

    public GameObject GDPRQuestion;
    public GameObject GDPRExplanation;
    public string loadLevel;

    void Start()
    {
        // Consent is reset to 0 each time this scene starts, so it reads 1 only after GDPRYes
        // runs.
        PlayerPrefs.SetInt("GDPRConsent", 0);

        GDPRQuestion.SetActive(true);
        GDPRExplanation.SetActive(false);
    }

    public void GDPRYes()
    {
        PlayerPrefs.SetInt("GDPRConsent", 1);

        SceneManager.LoadScene(loadLevel);
    }

    public void GDPRNo()
    {
        PlayerPrefs.SetInt("GDPRConsent", 0);

        GDPRQuestion.SetActive(false);
        GDPRExplanation.SetActive(true);
    }

    public void GDPRGoBack()
    {
        GDPRQuestion.SetActive(true);
        GDPRExplanation.SetActive(false);
    }

    public void GDPRQuit()
    {
        Application.Quit();
    }

    public void GPDRLink()
    {
        Application.OpenURL("https://privacy.example/cratesopener-privacy.html");
    }
}
