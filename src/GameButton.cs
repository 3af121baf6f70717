using UnityEngine;
using UnityEngine.UI;

//Обычный Button допиленный для воспроизведения звуков при нажатии
public class GameButton : Button
{
    /// <summary>
    /// Buttons tagged InvPreviewBttn play the second click sound and all others the regular one.
    /// </summary>
    protected override void Start()
    {
        onClick.AddListener(() =>
        {
            Game_Data.gm.audioSource.PlayOneShot(
                tag != "InvPreviewBttn" ? Game_Data.gm.aud.bttnClickSound : Game_Data.gm.aud.bttnClickSound2, 0.6f);
        });
    }
}
