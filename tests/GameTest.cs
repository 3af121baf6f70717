using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts each test as a user starts the game: an emptied data folder, a new Game_Data.data and
/// the first scene loaded by the Player, with seeded random numbers.
/// </summary>
public abstract class GameTest : IDisposable
{
    // Game_Data reads its save path once, so every test of this run shares this one folder.
    protected static readonly string DataDir = Path.Combine(Path.GetTempPath(), "case-simulator-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
    protected static string SavePath => Path.Combine(DataDir, "Data.dat");
    protected readonly StringWriter Stdout = new StringWriter();
    readonly TextWriter oldOut = Console.Out;

    protected GameTest()
    {
        Console.SetOut(Stdout);
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
        Restart(1);
    }

    /// <summary>Starts the game again on the same data folder, as a new launch does.</summary>
    protected void Restart(int seed)
    {
        Player.Start(DataDir, seed);
        Game_Data.data = new Static_Data();
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        Directory.Delete(DataDir, true);
    }

    /// <summary>
    /// Sets the data folder as the test assembly loads: Game_Data reads its save path once, and Mono
    /// runs its static initializers as soon as a method that touches Game_Data is compiled.
    /// </summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void SetDataFolder() => Application.persistentDataPath = DataDir;

    /// <summary>Runs the commands and returns all they printed.</summary>
    protected string Run(params string[] commands) => string.Join("\n", commands.Select(Player.Run));

    protected string Show(string path) => Player.Run("show " + path);

    /// <summary>The text shown on the object at path, as show prints it.</summary>
    protected string TextOf(string path)
    {
        var line = Show(path).Split('\n')[0];
        var start = line.IndexOf('"');
        return start < 0 ? null : line.Substring(start + 1, line.LastIndexOf('"') - start - 1);
    }

    /// <summary>Splash, consent and a new profile, up to the menu with the daily reward taken.</summary>
    protected void ToMenu(string nickname = "Alice")
    {
        Run("wait 7", "tap GDPR/Question/Yes", "wait 1", "type Canvas/ProfileWindow/Nickname " + nickname,
            "tap Canvas/ProfileWindow/Accept", "wait 2", "tap Canvas/DailyRewardWindow/Open", "wait 1.5",
            "tap Canvas/DailyRewardWindow/Take");
    }

    protected static int Weapons => Game_Data.data.weapons.Count;
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
