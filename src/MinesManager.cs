/*
 * Runs a mines betting game on a grid of tiles. A bet is taken from the coin balance, bombs are
 * placed on random tiles, and each safe tile opened adds a growing reward to the stake until the
 * player cashes out or hits a bomb. Play swaps the play button's listener to CashOut and EndGame
 * swaps it back, so one button carries both actions. OpenCell drives each move, while the bomb
 * list, opened-tile list and move counter are shared state that Play and ClearMinesArea reset
 * before every round.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MinesManager : MonoBehaviour
{
	private enum Colors
	{
		Red,
		Green,
		Frozy,
		Blue,
		White,
		Silver
	}
	[Header("Controllers")]
	public int minBet;
	public int maxBet;
	/// <summary>
	/// The number of ended games after which Trashman wipes the console. EndGame compares with ==,
	/// so the counter is only reset inside Trashman.
	/// </summary>
	public int gamesToClean;
	[Header("Mines Window")]
	public GameObject window;
	[Header("Mines Window")]
	public GameObject minesArea;
	public Button backBttn;
	public Button depositBttn;
	public Button[] bombCountBttns;
	public Text balanceText;
	public Text nextRewardText;
	public Text totalStakeText;
	public Text consoleText;
	public InputField betInput;
	[Header("Play/Cash Out Button")]
	public Button playBttn;
	public Color playColor;
	public Color cashOutColor;
	public Color defaultColor;
	private GameManager gm;
	private List<MinesCell> cells = new List<MinesCell>();
	private int betAmount;
	private int selectedBombsCount;
	/// <summary>
	/// Indexed by selectedBombsCount, which is the index of the chosen bomb button (0 to 3), not a
	/// bomb count itself.
	/// </summary>
	private readonly int[] bombsCount = { 1, 3, 5, 24 };
	/// <summary>
	/// Set to 1 by ClearMinesArea, so it is always one more than the number of safe tiles opened
	/// this round.
	/// </summary>
	private int currentMove;
	private int totalStake;
	private int gameCounter;
	private int trashmanCounter;
	/// <summary>
	/// Holds 0-based cell indices, so it is compared with the cell index minus one.
	/// </summary>
	private int[] minedCells;
	/// <summary>
	/// Holds the 1-based indices of opened safe tiles; unwritten slots stay 0.
	/// </summary>
	private int[] checkedCells;
	/// <summary>
	/// Writing goes straight into the saved coin data and refreshes the balance label.
	/// </summary>
	private int Balance
	{
		get
		{
			return Game_Data.data.coins;
		}
		set
		{
			Game_Data.data.coins = value;
			balanceText.text = string.Format("BALANCE: {0}", value);
		}
	}
	private int TotalStake
	{
		get
		{
			return totalStake;
		}
		set
		{
			totalStake = value;
			totalStakeText.text = totalStake.ToString();
		}
	}

	void Start()
	{
		gm = Game_Data.gm;
		for (int i = 0; i < minesArea.transform.childCount; i++)
		{
			MinesCell cell = minesArea.transform.GetChild(i).GetComponent<MinesCell>();
			// Indices start at 1 here, and OpenCell subtracts 1 to get back to the list position.
			cell.index = i + 1;
			cells.Add(cell);
		}
	}

	public void OpenWindow()
	{
		window.SetActive(true);
		gm.menu.gamesMenuWindow.SetActive(false);
		gm.currentActiveWindow = window;
		balanceText.text = string.Format("BALANCE: {0}", Balance);
		gm.menu.bombParticleSystem.SetActive(false);
		// Resets the bomb choice to the first option each time the window opens.
		BombsCount(0);
		betInput.text = minBet.ToString();
		betAmount = minBet;
		gameCounter = 0;
		// Clearing first keeps a second Play listener from stacking up when the window is
		// reopened.
		playBttn.onClick.RemoveAllListeners();
		playBttn.onClick.AddListener(() =>
		{
			Play();
		});
		DebugMinesConsole("Welcome to the Mines Game!", Colors.Green);
	}

	public void CloseWindow()
	{
		window.SetActive(false);
		gm.menu.gamesMenuWindow.SetActive(true);
		gm.currentActiveWindow = gm.menu.gamesMenuWindow;
		gm.menu.bombParticleSystem.SetActive(true);
		ClearMinesArea();
		consoleText.text = null;
	}

	/// <summary>
	/// Borrows the roulette manager's inventory window and rewires its deposit and back buttons to
	/// this manager, replacing whatever they did before.
	/// </summary>
	public void OpenDepositWindow()
	{
		window.SetActive(false);
		gm.rouletteManager.depositBttn.onClick.RemoveAllListeners();
		gm.rouletteManager.depositBttn.onClick.AddListener(() =>
		{
			DepositWeapons();
		});
		gm.rouletteManager.depositBackBttn.onClick.RemoveAllListeners();
		gm.rouletteManager.depositBackBttn.onClick.AddListener(() =>
		{
			CloseDepositWindow();
		});
		gm.rouletteManager.OpenInvWindow();
	}

	public void CloseDepositWindow()
	{
		window.SetActive(true);
		gm.currentActiveWindow = window;
		gm.rouletteManager.CloseInvWindow();
	}

	public void DepositWeapons()
	{
		gm.audioSource.PlayOneShot(gm.aud.sellSound);
		// The balance is credited with the roulette manager's computed weapon value before those
		// weapons are removed from the saved data.
		Balance += gm.rouletteManager.costOfWeapons;
		for (int i = 0; i < gm.rouletteManager.weaponsToDeposit.Count; i++)
			Game_Data.RemoveWeaponByKey(gm.rouletteManager.weaponsToDeposit[i].weaponIndex);
		CloseDepositWindow();
		gm.LoadProfileInfo(false);
	}

	public void Play()
	{
		gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
		// Only the balance is checked here; the min and max limits are enforced as the bet is
		// typed, in WriteBetAmount.
		if (betAmount > Balance)
		{
			gm.OpenAlertWindow("INCORRECT BET", "Your bet exceeds the number of coins that you have.", false);
			betInput.text = betAmount.ToString();
			return;
		}
		checkedCells = new int[cells.Count];
		playBttn.onClick.RemoveAllListeners();
		playBttn.onClick.AddListener(() =>
		{
			CashOut();
		});
		// ClearMinesArea resets currentMove to 1, which must happen before CalculateProfit so the
		// first shown reward uses move 1.
		ClearMinesArea();
		UIInteractable(false, true);
		playBttn.image.color = cashOutColor;
		playBttn.GetComponentInChildren<Text>().text = "CASH OUT";
		nextRewardText.text = CalculateProfit().ToString();
		TotalStake = betAmount;
		// The bet leaves the balance up front and the stake starts at the bet, so cashing out
		// before opening any tile returns exactly the bet.
		Balance -= betAmount;
		GenerateBombs();
		DebugMinesConsole($"The game has begun!\nBet: {betAmount} coins, bombs: {bombsCount[selectedBombsCount]}", Colors.Silver);
		StartCoroutine(RandomHelp());
	}

	/// <summary>
	/// State true enables the setup controls and disables the tiles; tiles always get the opposite
	/// value. Trashman passes includeTiles false to leave the tiles alone.
	/// </summary>
	private void UIInteractable(bool state, bool includeTiles)
	{
		foreach (Button button in bombCountBttns)
			button.interactable = state;
		backBttn.interactable = state;
		depositBttn.interactable = state;
		betInput.interactable = state;
		if (!includeTiles)
		{
			return;
		}
		for (int x = 0; x < cells.Count; x++)
		{
			cells[x].GetComponent<Button>().interactable = !state;
		}
	}

	private void GenerateBombs()
	{
		minedCells = new int[bombsCount[selectedBombsCount]];
		// Draws without replacement from a list of all cell indices, so no tile gets two bombs.
		List<int> randomizer = new List<int>(Enumerable.Range(0, cells.Count));
		for (int i = 0; i < minedCells.Length; i++)
		{
			int value = randomizer[Random.Range(0, randomizer.Count)];
			minedCells[i] = value;
			randomizer.Remove(value);
		}
	}

	private void CashOut(bool needSound = true)
	{
		DebugMinesConsole($"You cashed out <b>{TotalStake}</b> coins!", Colors.Green);
		if (needSound)
			gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f); 
		Balance += TotalStake;
		int calculatedXP = XPForGame();
		DebugMinesConsole($"And you got <b>{calculatedXP}</b>XP!", Colors.Green);
		Game_Data.data.XP += calculatedXP;
		EndGame();
		gm.LoadProfileInfo(false);
	}

	private int XPForGame()
	{
		int currentMultiplier = 0;
		switch (selectedBombsCount)
		{
			case 0:
				currentMultiplier = gm.rank.XPForMinesX1;
				break;
			case 1:
				currentMultiplier = gm.rank.XPForMinesX3;
				break;
			case 2:
				currentMultiplier = gm.rank.XPForMinesX5;
				break;
			case 3:
				currentMultiplier = gm.rank.XPForMinesX24;
				break;
		}
		// currentMove - 1 is the number of safe tiles opened. For example, bet 100, multiplier 2
		// and 3 tiles gives sqrt(600) ≈ 24.49, divided by π ≈ 7.8, floored to 7 XP. Cashing out
		// with no tiles opened gives 0.
		return Mathf.FloorToInt(Mathf.Sqrt(betAmount * currentMultiplier * (currentMove - 1)) / Mathf.PI);
	}

	public void OpenCell(int defIndex)
	{
		int index = defIndex - 1;
		// The bomb test comes before the already-opened test, so a bomb tile always ends the game.
		if (minedCells.Any(cell => cell == index))
		{
			cells[index].bombObj.SetActive(true);
			cells[index].GetComponent<Image>().color = playColor;
			GameOver();
			return;
		}
		// Clicking an already opened tile changes nothing.
		if (checkedCells.Any(cell => defIndex == cell))
		{
			return;
		}
		// Each CalculateProfit call before the increment returns the same value, since it depends
		// only on currentMove. After the increment, the next-reward label shows the following
		// move's value.
		TotalStake += CalculateProfit();
		DebugMinesConsole($"You found <b>{CalculateProfit()}</b> coins on {defIndex} tile!", Colors.Green);
		cells[index].winCoinsText.gameObject.SetActive(true);
		cells[index].winCoinsText.text = "+" + CalculateProfit();
		cells[index].GetComponent<Image>().color = cashOutColor;
		currentMove++;
		nextRewardText.text = CalculateProfit().ToString();
		gm.audioSource.PlayOneShot(gm.aud.minesAreaClear, 0.8f);
		// Because currentMove starts at 1, the n-th safe tile lands in slot n.
		checkedCells[currentMove - 1] = defIndex;
		// When every non-bomb tile is open, the round cashes out automatically, without the button
		// click sound.
		if (currentMove - 1 == cells.Count - bombsCount[selectedBombsCount])
		{
			DebugMinesConsole("Congratulations! You have bypassed all the bombs!", Colors.Frozy);
			CashOut(false);
		}
	}

	private int CalculateProfit()
	{
		// bombs * bet / (cells - bombs) is integer division done before the float multiply. For
		// example, 25 tiles, 3 bombs and bet 100 gives 300 / 22 = 13, and on move 4 that is 13 * 2
		// = 26.
		int totalCoins = Mathf.FloorToInt(bombsCount[selectedBombsCount] * betAmount / (cells.Count - bombsCount[selectedBombsCount]) * Mathf.Sqrt(currentMove));
		return totalCoins;
	}

	private void GameOver()
	{
		DebugMinesConsole($"You blew up on the bomb and lost <b>{TotalStake}</b> coins...", Colors.Red);
		gm.audioSource.PlayOneShot(gm.aud.minesAreaWrong, 0.8f);
		EndGame();
	}

	private void EndGame()
	{
		OpenMinedCells();
		UIInteractable(true, true);
		playBttn.onClick.RemoveAllListeners();
		playBttn.onClick.AddListener(() =>
		{
			Play();
		});
		playBttn.image.color = playColor;
		playBttn.GetComponentInChildren<Text>().text = "PLAY";
		nextRewardText.text = "0";
		TotalStake = 0;
		gameCounter++;
		trashmanCounter++;
		DebugMinesConsole($"> Game #{gameCounter} was ended!", Colors.White);
		// Counts games across rounds, independently of gameCounter, which only resets when the
		// window opens.
		if (trashmanCounter == gamesToClean)
		{
			StartCoroutine(Trashman());
		}
	}

	IEnumerator Trashman()
	{
		gm.audioSource.PlayOneShot(gm.aud.minesNewMessage, 0.5f);
		DebugMinesConsole("Console Trashman: Hi! Now I have to clean everything here.", Colors.Blue);
		// Locks the setup controls and the play button for three seconds while the tiles keep
		// their state.
		UIInteractable(false, false);
		playBttn.interactable = false;
		yield return new WaitForSecondsRealtime(3f);
		UIInteractable(true, false);
		playBttn.interactable = true;
		consoleText.text = null;
		trashmanCounter = 0;
		gm.audioSource.PlayOneShot(gm.aud.minesNewMessage, 0.5f);
		DebugMinesConsole("Console Trashman: Done!", Colors.Blue);
	}

	IEnumerator RandomHelp()
	{
		int random = Random.Range(0, 100);
		// Random.Range with ints excludes 100, so 86–99 gives a 14-in-100 chance of a hint.
		if (random > 85)
		{
			List<int> mCells = new List<int>(minedCells);
			yield return new WaitForSecondsRealtime(1f);
			gm.audioSource.PlayOneShot(gm.aud.minesNewMessage, 0.5f);
			// The second hint is drawn from the remaining bombs, so it never names the same tile
			// twice. It comes only if at least two remain, with a 19-in-100 chance (81–99).
			int firstIndex = Random.Range(0, mCells.Count);
			// Adding 1 shows the tile in the same 1-based numbering as the reward messages.
			DebugMinesConsole($"Console Trashman: Hey, dude! I saw one bomb on <b>{mCells[firstIndex] + 1}</b> tile.", Colors.Blue);
			mCells.RemoveAt(firstIndex);
			if (mCells.Count > 1)
			{
				int secondRandom = Random.Range(0, 100);
				if (secondRandom > 80)
				{
					yield return new WaitForSeconds(2f);
					DebugMinesConsole($"Console Trashman: And one more on <b>{mCells[Random.Range(0, mCells.Count)] + 1}</b> tile.", Colors.Blue);
				}
			}
		}
	}

	private void OpenMinedCells()
	{
		// Reveals every bomb once a round ends, whether by cash-out or explosion.
		for (int i = 0; i < minedCells.Length; i++)
			cells[minedCells[i]].bombObj.SetActive(true);
	}

	private void ClearMinesArea()
	{
		foreach (MinesCell cell in cells)
			cell.ToDefault();
		currentMove = 1;
	}

	/// <summary>
	/// id is the index of the pressed bomb button; the button is highlighted and the index stored.
	/// </summary>
	public void BombsCount(int id)
	{
		foreach (Button button in bombCountBttns)
			button.image.color = defaultColor;
		bombCountBttns[id].image.color = playColor;
		selectedBombsCount = id;
	}

	public void WriteBetAmount(string text)
	{
		// An empty or unreadable field (a lone minus, too many digits) falls back to minBet.
		if (string.IsNullOrEmpty(text) || !int.TryParse(text, out int result))
		{
			betInput.text = minBet.ToString();
			betAmount = minBet;
			return;
		}
		if (result > Balance)
		{
			gm.OpenAlertWindow("INCORRECT BET", "Your bet exceeds the number of coins that you have.", false);
			betInput.text = betAmount.ToString();
		}
		else if (result > maxBet)
		{
			gm.OpenAlertWindow("INCORRECT BET", "Maximum bet: " + maxBet + " coins.\nYour bet: " + result + " coins.", false);
			betInput.text = betAmount.ToString();
		}
		else if (result < minBet)
		{
			gm.OpenAlertWindow("INCORRECT BET", "Minimum bet: " + minBet + " coins.\nYour bet: " + result + " coins.", false);
			betInput.text = minBet.ToString();
			betAmount = minBet;
		}
		else
		{
			betAmount = result;
		}
	}

	private void DebugMinesConsole(string text, Colors color)
	{
		// Each message is appended as a rich-text coloured line starting with a newline, so the
		// console keeps growing until it is wiped.
		consoleText.text += $"\n<color={GetHexColor(color)}>{text}</color>";
	}

	private string GetHexColor(Colors color)
	{
		string hex = null;
		switch (color)
		{
			case Colors.White:
				hex = "#ecf0f1";
				break;
			case Colors.Blue:
				hex = "#3498db";
				break;
			case Colors.Frozy:
				hex = "#1abc9c";
				break;
			case Colors.Green:
				hex = "#2ecc71";
				break;
			case Colors.Red:
				hex = "#e74c3c";
				break;
			case Colors.Silver:
				hex = "#bdc3c7";
				break;
		}
		return hex;
	}
}
