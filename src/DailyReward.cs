using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// timeToDailyReward counts down in seconds. At zero or below the reward window opens and the
/// countdown restarts at hoursToReward hours.
/// </summary>
public class DailyReward : MonoBehaviour
{
    [Header("Controllers")]
    public int hoursToReward;

    [Header("Objects")]
    public GameObject window;
    public Image weaponImg;
    public Text weaponNameText;
    public Animation mainAnim;

    private GameManager gm;
    private Weapon_CaseInfo rewardedWeapon = null;
    [HideInInspector] public bool rewardReady = false;

    private readonly string[] animNames = { "dailyRewardAnim1", "dailyRewardAnim2"};

    private void Start()
    {
        gm = Game_Data.gm;
        CheckTime();
    }

    private void CheckTime()
    {
        //Если игрок играет впервые, то окно ежедневной награды открывается сразу
        //Если никогда не открывали это окно, то значение == null
        if (Game_Data.data.lastSession == null)
        {
            //Открыть окно
            StartCoroutine(OpenRewardWindow());
            StartCoroutine(Time());
            return;
        }
        else
        {
            //Высчитываем прошло ли 24 часа
            var lastTime = new DateTime(
                Game_Data.data.lastSession[0],
                Game_Data.data.lastSession[1],
                Game_Data.data.lastSession[2],
                Game_Data.data.lastSession[3],
                Game_Data.data.lastSession[4],
                Game_Data.data.lastSession[5]
                );
            // Time away is subtracted from the countdown: 72000 s left and 5 h away leave 72000 -
            // 18000 = 54000.
            TimeSpan time = DateTime.Now - lastTime;
            // A clock set earlier than the saved session restarts the full countdown.
            if (time.TotalSeconds < 0)
            {
                //Если игрок сменил время в системе на предыдущие значения, значит это 100% взлом
                //В таком случае приходится обнулить время для ежедневной награды
                Game_Data.data.timeToDailyReward = 3600 * hoursToReward;
                Debug.Log("Possible cheating with time. Resetting time of daily reward...");
            }
            else
                Game_Data.data.timeToDailyReward -= (int)time.TotalSeconds;
            //Если игрок не выждал 24 часа, но изменил время на системе,
            //то вычитаем секунды, а не обнуляем время награды
        }

        if (Game_Data.data.timeToDailyReward <= 0)
        {
            //Открыть окно
            StartCoroutine(OpenRewardWindow());
        }

        //Запускаем таймер для ежедневной награды. Если будет <= 0, окно откроется само
        StartCoroutine(Time());
    }

    private IEnumerator OpenRewardWindow()
    {
        // The window is shown only once the menu panel is active.
        yield return new WaitWhile(() => !gm.menu.panel.activeSelf);

        window.SetActive(true);
        // Reshown in GetRewardedWeapon, so currentActiveWindow must not change in between.
        gm.currentActiveWindow.SetActive(false);

        yield return new WaitForSecondsRealtime(0.5f);

        mainAnim.Play();

        gm.audioSource.PlayOneShot(gm.aud.dailyRewardStart);

        //Перезапуск времени
        Game_Data.data.timeToDailyReward = 3600 * hoursToReward;
    }

    public void OpenRewardBox()
    {
        // Both box actions require rewardReady and each clears it, so it has to be set again
        // between opening the box and taking the weapon.
        if (!rewardReady) return;

        mainAnim.Stop();
        mainAnim.Play(animNames[1]);      

        gm.audioSource.PlayOneShot(gm.aud.dailyRewardOpenBox);

        rewardReady = false;
        GetRandomWeapon();
    }

    public void GetRewardedWeapon()
    {
        if (!rewardReady) return;

        Game_Data.AddWeapon(rewardedWeapon);
        rewardReady = false;
        window.SetActive(false);
        gm.currentActiveWindow.SetActive(true);
        rewardedWeapon = null;

        gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);

        gm.LoadProfileInfo();
    }

    private void GetRandomWeapon()
    {
        // Every case, then every weapon in it, has equal chance regardless of rarity.
        var caseID = UnityEngine.Random.Range(0, gm.cases.Count);
        var c = gm.cases[caseID].weapons;
        var weaponID = UnityEngine.Random.Range(0, c.Length);

        weaponImg.sprite = c[weaponID].sprite;
        weaponNameText.text = c[weaponID].name.ToUpper();
        weaponNameText.color = gm.getColor(c[weaponID].rarity);

        rewardedWeapon = new Weapon_CaseInfo();
        rewardedWeapon.caseID = caseID;
        rewardedWeapon.weaponID = weaponID;
    }

    private IEnumerator Time()
    {
        while (true)
        {
            // A realtime wait, so the countdown ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(1f);
            Game_Data.data.timeToDailyReward--;

            // Reaching zero while playing opens the window, which restarts the countdown.
            if (Game_Data.data.timeToDailyReward == 0) yield return OpenRewardWindow();
        }
    }
}
