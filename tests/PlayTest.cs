using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Helpers shared by the menu, case, inventory, save and ads tests.</summary>
public abstract class PlayTest : GameTest
{
    protected static GameManager Gm => Game_Data.gm;

    protected static CaseWeapons WeaponAt(int index)
    {
        var w = Game_Data.GetWeaponByIndex(index);
        return Gm.cases[w.caseID].weapons[w.weaponID];
    }

    protected static float Fill => Player.Find("Canvas/Menu/Rank/Progress").GetComponent<Image>().fillAmount;

    protected static List<GameObject> Children(string path)
    {
        var t = Player.Find(path).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).ToList();
    }

    protected bool Shown(string path) => !Show(path).StartsWith("nothing shown");

    /// <summary>Taps open on the chosen case and waits for the drop window.</summary>
    protected void Spin() => Run("tap Canvas/CaseWindow/Open", "wait 3.5");

    protected static Data ReadSave()
    {
        var hex = File.ReadAllText(SavePath);
        var bytes = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        return JsonUtility.FromJson<Data>(Encoding.UTF8.GetString(bytes));
    }

    protected static void WriteSave(Data data) =>
        File.WriteAllText(SavePath, BitConverter.ToString(Encoding.UTF8.GetBytes(JsonUtility.ToJson(data))).Replace("-", ""));

    protected static int[] Clock(DateTime t) => new[] { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second };

    /// <summary>Edits the save of a stopped game and launches it again up to the main scene.</summary>
    protected void Relaunch(Action<Data> edit = null, int seed = 1)
    {
        if (edit != null)
        {
            var save = ReadSave();
            edit(save);
            WriteSave(save);
        }
        Restart(seed);
        Run("wait 6.5");
    }
}
