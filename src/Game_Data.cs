/*
 * Holds the player's inventory and profile in static state and stores them in one file under
 * Application.persistentDataPath. Weapons live in a dictionary keyed by integer ids, with
 * weaponsKeys giving their order, so callers reach a weapon by position or by key. Save copies
 * Static_Data into the serializable Data, writing each weapon as "caseIDxweaponID", and turns it
 * into JSON, hex-encoding the UTF-8 bytes when secureSave is set. Load reverses this and rebuilds
 * the inventory from empty. Load must run first, because it fills gm from the object tagged
 * GameManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Game_Data
{
    //Set инвентаря осуществляется в Data
    public static Static_Data data = new Static_Data();

    /// <summary>
    /// Intermediate copy used only for JSON conversion.
    /// </summary>
    private static Data saveData = new Data();
    public static GameManager gm;

    private static readonly string dataPath = Application.persistentDataPath + "/Data.dat";
    /// <summary>
    /// Both Load and Save branch on this, so files written under the other setting fail to parse.
    /// </summary>
    private static readonly bool secureSave = true;

    public static void Load()
    {
        gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();

        // Without a file, the SVersion key is stored and loading stops; the closing
        // OpenNewInventoryAlert call therefore runs only when a file exists but the key does not.
        if (!File.Exists(dataPath))
        {
            PlayerPrefs.SetInt("SVersion", 1);
            return;
        }

        var saveFile = new WWW("file:///" + dataPath);

        while (!saveFile.isDone)
        {
        }

        // A read error shows an alert and leaves the current data untouched.
        if (saveFile.error != null)
        {
            gm.OpenAlertWindow("SAVE FILE ERROR", saveFile.error);
            return;
        }

        var loadedFile = saveFile.text;

        try
        {
            if (secureSave)
            {
                // Two hex characters per byte, so a 200-character file gives 100 bytes.
                var NumberChars = loadedFile.Length;
                var bytes = new byte[NumberChars / 2];
                for (var i = 0; i < NumberChars; i += 2)
                    bytes[i / 2] = System.Convert.ToByte(loadedFile.Substring(i, 2), 16);

                loadedFile = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }

            saveData = JsonUtility.FromJson<Data>(loadedFile);

            // Entries are stored as "3x12" for case 3, weapon 12. data.weapons[i] looks up key i,
            // which matches the entry just added because loading starts from an empty inventory,
            // where AddWeapon hands out keys 0, 1, 2 and so on.
            RemoveAllWeapons();
            for (var i = 0; i < saveData.weapons.Length; i++)
            {
                var caseWeaponIDs = saveData.weapons[i].Split('x');
                AddWeapon(new Weapon_CaseInfo());
                data.weapons[i].caseID = int.Parse(caseWeaponIDs[0]);
                data.weapons[i].weaponID = int.Parse(caseWeaponIDs[1]);
            }

            data.money = saveData.money;
            data.coins = saveData.coins;

            data.avatarID = saveData.avatarID;
            data.playerName = saveData.playerName;

            data.openedCases = saveData.openedCases;

            data.XP = saveData.XP;

            // A file without lastSession gets the current time, so the daily-reward elapsed time
            // starts at zero.
            if (saveData.lastSession == null)
            {
                data.lastSession = new int[6];

                data.lastSession[0] = System.DateTime.Now.Year;
                data.lastSession[1] = System.DateTime.Now.Month;
                data.lastSession[2] = System.DateTime.Now.Day;
                data.lastSession[3] = System.DateTime.Now.Hour;
                data.lastSession[4] = System.DateTime.Now.Minute;
                data.lastSession[5] = System.DateTime.Now.Second;
            }
            else
            {
                data.lastSession = saveData.lastSession;
            }

            data.timeToDailyReward = saveData.timeToDailyReward;
        }
        catch (System.Exception e)
        {
            // Fields assigned before the failure keep their new values; the alert opens only if
            // one is not already showing.
            if (!gm.alertWindow.window.activeSelf)
                gm.OpenAlertWindow("LOAD SAVE FILE DATA ERROR", e.Message);
        }

        //Спавн 3-ёх оружий игрокам на новом аккаунте
        if (!PlayerPrefs.HasKey("SVersion"))
            gm.OpenNewInventoryAlert(data.weapons.Count);
    }

    /// <summary>
    /// lastSession is always stamped with the current local time.
    /// </summary>
    public static void Save()
    {
        saveData.money = data.money;
        saveData.coins = data.coins;

        saveData.playerName = data.playerName;
        saveData.avatarID = data.avatarID;

        saveData.openedCases = data.openedCases;

        saveData.weapons = new string[data.weapons.Count];

        saveData.XP = data.XP;

        saveData.timeToDailyReward = data.timeToDailyReward;

        saveData.lastSession = new int[6];

        saveData.lastSession[0] = System.DateTime.Now.Year;
        saveData.lastSession[1] = System.DateTime.Now.Month;
        saveData.lastSession[2] = System.DateTime.Now.Day;
        saveData.lastSession[3] = System.DateTime.Now.Hour;
        saveData.lastSession[4] = System.DateTime.Now.Minute;
        saveData.lastSession[5] = System.DateTime.Now.Second;

        for (var i = 0; i < saveData.weapons.Length; i++)
            saveData.weapons[i] = GetWeaponByIndex(i).caseID + "x" + GetWeaponByIndex(i).weaponID;

        if (secureSave)
        {
            var plainText = Encoding.UTF8.GetBytes(JsonUtility.ToJson(saveData));
            // Gives dash-separated hex pairs; removing the dashes leaves the format Load decodes.
            var dataString = System.BitConverter.ToString(plainText);
            File.WriteAllText(dataPath, dataString.Replace("-", string.Empty));
        }
        else
        {
            File.WriteAllText(dataPath, JsonUtility.ToJson(saveData));
        }
    }

    //Система ключей-id, для того чтобы можно было удалять
    //любой, но нужный элемент из Dictionary Collection
    public static void AddWeapon(Weapon_CaseInfo caseInfo)
    {
        // The new key is one above the last key in weaponsKeys, or 0 when empty; from keys 0, 1,
        // 2, removing key 1 and adding gives 3, while removing key 2 and adding gives 2 again.
        var id = 0;
        if (data.weaponsKeys.Count > 0)
            id = data.weaponsKeys[data.weaponsKeys.Count - 1] + 1;

        data.weapons.Add(id, caseInfo);
        data.weaponsKeys.Add(id);
    }

    /// <summary>
    /// Removes by position in weaponsKeys, keeping dictionary and list in step.
    /// </summary>
    public static void RemoveWeaponByIndex(int index)
    {
        data.weapons.Remove(data.weaponsKeys[index]);
        data.weaponsKeys.RemoveAt(index);
    }

    /// <summary>
    /// Removes by key from both collections.
    /// </summary>
    public static void RemoveWeaponByKey(int key)
    {
        data.weapons.Remove(key);
        data.weaponsKeys.Remove(key);
    }

    public static void RemoveAllWeapons()
    {
        data.weapons.Clear();
        data.weaponsKeys.Clear();
    }

    public static List<Weapon_CaseInfo> GetListOfWeapons()
    {
        // Order follows the dictionary's enumeration, not weaponsKeys.
        var list = new List<Weapon_CaseInfo>(data.weapons.Values);

        return list;
    }

    //Получение Value по Key в Dictionary
    public static Weapon_CaseInfo GetWeaponByIndex(int index)
    {
        // Position to key through weaponsKeys, then key to value.
        return data.weapons[data.weaponsKeys[index]];
    }

    //Получение Value по Key в Dictionary
    public static Weapon_CaseInfo GetWeaponByKey(int key)
    {
        return data.weapons[key];
    }
}

/// <summary>
/// Live runtime state; weapons and weaponsKeys must change together, as the Game_Data helpers do.
/// </summary>
public class Static_Data
{
    //Сохраняемые данные
    public Dictionary<int, Weapon_CaseInfo> weapons = new Dictionary<int, Weapon_CaseInfo>();

    public double money;
    public int coins;

    public string playerName;
    public int avatarID;

    public int openedCases;

    public float XP;

    /// <summary>
    /// Year, month, day, hour, minute and second of local time.
    /// </summary>
    public int[] lastSession;

    /// <summary>
    /// Seconds left until the daily reward.
    /// </summary>
    public int timeToDailyReward;

    //Ключи-id для Dictionary. Необходимы для удаления элементов
    public List<int> weaponsKeys = new List<int>();
}

/// <summary>
/// On-disk shape; weapons holds "caseIDxweaponID" strings because JsonUtility does not serialize
/// dictionaries.
/// </summary>
public class Data
{
    public string[] weapons;
    public double money;
    public int coins;

    public string playerName;
    public int avatarID;

    public int openedCases;

    public float XP;

    public int[] lastSession;

    public int timeToDailyReward;
}
