/*
 * Keeps the XP each game awards and the ordered list of ranks. It also shows a promotion window
 * that, when closed, grants one random weapon from a random case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One rank's name, icon and XP value.
/// </summary>
[System.Serializable]
public class Ranks
{
	public string name;
	public Sprite img;
	public float XP;
}

public class RanksSystem : MonoBehaviour
{
	[Header("Controller")]
	public int XPForOpen;
	public int XPForJackpotWin;
	public int XPForContract;
	public int XPForRoulette;
	public int XPForCoinFlip;
	public int XPForMinesX1;
	public int XPForMinesX3;
	public int XPForMinesX5;
	public int XPForMinesX24;
	public Ranks[] ranks;
	[Header("Other Objects")]
	public Image rankImg;
	public Image XPCircle;
	public Text RankNameText;
	public Text XPText;
	public Text NextRankText;
	[Header("Rank Promote Window")]
	public GameObject window;
	public Image newRank;
	public Image oldRank;
	public Text newRankText;
	public Text oldRankText;
	[HideInInspector]
	public int rankID;

	public void RankPromoted()
	{
		// Hides whichever window is current so the promotion window shows alone.
		Game_Data.gm.currentActiveWindow.SetActive(false);
		window.SetActive(true);
		newRank.sprite = ranks[rankID].img;
		oldRank.sprite = ranks[rankID - 1].img;
		oldRankText.text = ranks[rankID - 1].name.ToUpper();
		newRankText.text = ranks[rankID].name.ToUpper();
		Game_Data.gm.audioSource.PlayOneShot(Game_Data.gm.aud.rankUpSound);
	}

	public void CloseRankPromoteWindow()
	{
		window.SetActive(false);
		int randomCaseIndex = Random.Range(0, Game_Data.gm.cases.Count);
		int randomWeaponID = 0;
		List<int>[] sortedWeapons = Game_Data.gm.SortingByRarityList(Game_Data.gm.cases[randomCaseIndex].weapons);
		// Below the last rank, a rarity group from 0 to 3 is chosen with equal chance; at the last
		// rank, group 4 is always used.
		if (rankID < ranks.Length - 1)
		{
			int randomRarityID = Random.Range(0, 4);
			randomWeaponID = sortedWeapons[randomRarityID][Random.Range(0, sortedWeapons[randomRarityID].Count)];
		}
		else
		{
			randomWeaponID = sortedWeapons[4][Random.Range(0, sortedWeapons[4].Count)];
		}
		CaseWeapons wep = Game_Data.gm.cases[randomCaseIndex].weapons[randomWeaponID];
		// Stores the case and weapon ids on the weapon entry before handing it to DropWindow.
		wep.caseInfo.caseID = randomCaseIndex;
		wep.caseInfo.weaponID = randomWeaponID;
		Game_Data.gm.DropWindow(wep, false);
	}
}
