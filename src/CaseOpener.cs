/*
 * Runs the case-opening screen: ChooseCase fills the window with the case's weapons in rarity
 * order, OpenCase builds a strip of randomly rolled weapons and scrolls it in a coroutine that
 * slows to a stop, and DroppedWeapon awards whichever preview sits above the center line. The
 * strip's starting position is captured once by clearCaseRoulette and restored before each later
 * spin. The current case id lives in gm.menu.currentCaseID, which ChooseCase must set before
 * OpenCase runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseOpener : MonoBehaviour
{
    public GameObject window;
    public GameObject content;

    public GameObject weaponRoulettePrefab;
    public GameObject weaponPreviewPrefab;

    public GameObject scrollingRoulette;
    public GameObject centerLine;

    public GameObject handObj;
    public Button[] bttns;

    public Text nameOfCase;

    private WPreview[] caseWeaponPreviews;
    private WPreview[] roulettePreviews;

    private GameManager gm;

    /// <summary>
    /// Horizontal speed of the strip in units per second; negative moves it left, and it eases
    /// toward zero.
    /// </summary>
    private float currentCaseRouletteVelocity;
    /// <summary>
    /// Per-second deceleration, drawn at random for each spin, so the stopping point differs every
    /// time.
    /// </summary>
    private float CRVelDelta;

    private Vector2 defaultCaseRoulettePos;

    /// <summary>
    /// Cumulative upper bounds on a 0–100 roll, one per rarity; the resulting chances are 65, 19,
    /// 13, 2.95 and 0.05 percent.
    /// </summary>
    private readonly float[] weaponDropChances =
    {
        65f, 84f, 97f, 99.95f, 100f
    };

    void Start()
    {
        gm = Game_Data.gm;
    }

    public void ChooseCase(int id)
    {
        gm.menu.currentCaseID = id;
        
        gm.menu.panel.SetActive(false);
        window.SetActive(true);
        gm.currentActiveWindow = window;

        caseWeaponPreviews = new WPreview[gm.cases[id].weapons.Length];
        // Holds weapon indexes in rarity order, so the previews are listed grouped by rarity
        // rather than in the case's stored order.
        int[] sortedWeaponsByRarity = gm.SortingByRarity(gm.cases[gm.menu.currentCaseID].weapons);
        for (int i = 0; i < caseWeaponPreviews.Length; i++)
        {
            caseWeaponPreviews[i] = Instantiate(weaponPreviewPrefab, content.transform, false).GetComponent<WPreview>();
            caseWeaponPreviews[i].image.sprite = gm.cases[id].weapons[sortedWeaponsByRarity[i]].sprite;
        }

        nameOfCase.text = gm.cases[id].name.ToUpper() + " CASE";

        gm.menu.bombParticleSystem.SetActive(false);
    }

    public void CloseCaseWDWindow()
    {
        window.SetActive(true);
        gm.weaponDropWindow.window.SetActive(false);
        gm.currentActiveWindow = window;

        // Destroys the finished strip and moves it back to its start, so the window is ready for
        // another spin.
        clearCaseRoulette();
    }

    public void CloseWindow()
    {
        window.SetActive(false);
        gm.menu.panel.SetActive(true); 
        gm.currentActiveWindow = gm.menu.panel;

        if (caseWeaponPreviews == null) return;
        foreach (WPreview prev in caseWeaponPreviews) Destroy(prev.gameObject);
        caseWeaponPreviews = null;

        gm.menu.bombParticleSystem.SetActive(true);
    }

    private void clearCaseRoulette()
    {
        // The first call has no strip yet, so the current position is recorded as the start
        // position and nothing is reset.
        if (roulettePreviews != null)
        {
            foreach (WPreview prev in roulettePreviews) Destroy(prev.gameObject);
            roulettePreviews = null;
        } 
        else
        {
            defaultCaseRoulettePos = scrollingRoulette.transform.localPosition;
            return;
        }

        scrollingRoulette.transform.localPosition = defaultCaseRoulettePos;
    }

    public void OpenCase()
    {
        CRVelDelta = Random.Range(gm.rouletteVelocityDeltaMin, gm.rouletteVelocityDeltaMax);
        // Negative so the strip scrolls left.
        currentCaseRouletteVelocity = -gm.defaultRouletteSpeed;

        // Must run before the coroutine allocates a new array, because it destroys the previews
        // held in the old one.
        clearCaseRoulette();
        StartCoroutine(openCase());
    }

    private void GenerateWeaponsInRoulette()
    {
        // Indexed by rarity; each list holds indexes into the case's weapons array, and a list can
        // be empty.
        List<int>[] sortedWeaponsByRarity = gm.SortingByRarityList(gm.cases[gm.menu.currentCaseID].weapons);

        for (int i = 0; i < gm.caseRouletteWeaponsCount; i++)
        {
            // Relies on openCase having allocated roulettePreviews with caseRouletteWeaponsCount
            // slots.
            roulettePreviews[i] = Instantiate(weaponRoulettePrefab, scrollingRoulette.transform, false).GetComponent<WPreview>();

            int rarity = RollRarity();
            // Rerolls, each time excluding the empty rarity just drawn, until a rarity has weapons.
            while (sortedWeaponsByRarity[rarity].Count == 0)
            {
                rarity = RollRarity(rarity);
            }

            int weaponIndex = Random.Range(0, sortedWeaponsByRarity[rarity].Count);
            roulettePreviews[i].image.sprite = gm.cases[gm.menu.currentCaseID].weapons[sortedWeaponsByRarity[rarity][weaponIndex]].sprite;
            roulettePreviews[i].weaponInfo = gm.cases[gm.menu.currentCaseID].weapons[sortedWeaponsByRarity[rarity][weaponIndex]];

            roulettePreviews[i].weaponInfo.caseInfo.caseID = gm.menu.currentCaseID;
            roulettePreviews[i].weaponInfo.caseInfo.weaponID = sortedWeaponsByRarity[rarity][weaponIndex];
        }
    }

    private IEnumerator openCase()
    {
        // Buttons stay disabled until the strip stops, so a second spin cannot start mid-scroll.
        foreach(Button bttn in bttns) bttn.interactable = false;
        roulettePreviews = new WPreview[gm.caseRouletteWeaponsCount];

        GenerateWeaponsInRoulette();

        int lastWeaponID = -1;
        while (true)
        {
            // MoveTowards lands exactly on zero, which lets the equality check below end the loop.
            currentCaseRouletteVelocity = Mathf.MoveTowards(currentCaseRouletteVelocity, 0f, CRVelDelta * Time.deltaTime);
            scrollingRoulette.transform.Translate(new Vector2(currentCaseRouletteVelocity, 0f) * Time.deltaTime);

            RaycastHit2D hit = Physics2D.Raycast(centerLine.transform.localPosition, Vector2.up);
            // Comparing instance ids plays the tick once per weapon crossing the line, not once
            // per frame.
            if (hit.collider != null && hit.collider.GetInstanceID() != lastWeaponID)
            {
                gm.audioSource.PlayOneShot(gm.aud.rouletteSound, 0.7f);
                lastWeaponID = hit.collider.GetInstanceID();
            }

            if (currentCaseRouletteVelocity == 0)
            {
                // Holds the stopped strip on screen briefly before the drop window appears.
                yield return new WaitForSeconds(0.5f);
                break;
            }
            yield return new WaitForFixedUpdate();
        }

        foreach (Button bttn in bttns) bttn.interactable = true;
        DroppedWeapon();
    }

    private void DroppedWeapon()
    {
        // Repeats the center-line raycast to find the preview the strip stopped on; if none is
        // hit, nothing is awarded.
        RaycastHit2D hit = Physics2D.Raycast(centerLine.transform.localPosition, Vector2.up);
        if (hit.collider == null) return;

        CaseWeapons w = gm.TakeWeaponPreviewData(hit.collider.gameObject).weaponInfo;
        gm.DropWindow(w, true);

        window.SetActive(false);

        Game_Data.data.openedCases++;
        Game_Data.data.XP += gm.rank.XPForOpen;
    }

    private int RollRarity(int rarity = -1)
    {
        // Works on a copy so that zeroing a rarity never changes the shared table.
        float[] temp = (float[])weaponDropChances.Clone();
        // Zeroing one threshold folds that band into the next rarity. For example, with rarity 0
        // excluded, a roll of 40 passes 0 and returns 1.
        if (rarity != -1) temp[rarity] = 0;

        // For example, n = 70 is above 65 and within 84, so rarity 1 is returned.
        float n = Random.Range(0f, 100f);
        for (int i = 0; i < temp.Length; i++)
        {
            if (n <= temp[i])
            {
                return i;
            }
        }
        // Reached only when the top band is excluded and the roll exceeds 99.95.
        return 0;
    }
}
