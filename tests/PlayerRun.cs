// Runs the player program (Host.dll, copied beside the tests) as a child process with a command
// script in a fresh save folder, or boots the same composition in this process.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

static class PlayerRun
{
    /// <summary>Skips the intro and waits for the main menu.</summary>
    public const string Menu = "tap;seconds 3;";
    /// <summary>Plays the current level from the main menu and waits through its intro.</summary>
    public const string Play = Menu + "click playButton;seconds 4;";

    /// <summary>Shipped level solutions by index: moves split by ';', "*N" repeats a move.</summary>
    public static readonly string[] Solutions = {
        "swipe right*5",
        "tap;swipe right*8;swipe up*2;swipe right",
        "swipe right*4;swipe up;swipe right*2;seconds 2;swipe right;seconds 3;swipe left*6",
        "tap;swipe right*4;swipe up*2;swipe right*3",
        "tap;swipe right*9",
        "tap;swipe right*7;swipe up*2;swipe right*2",
        "tap;swipe right*7;swipe up;swipe right*2",
        "tap;swipe right*7",
        "tap;swipe right*2;seconds 3;swipe left",
        "tap;swipe right*7",
        "swipe right*4;swipe left",
        "tap;seconds 0.6;swipe left;seconds 3",
        "tap;swipe right*9;swipe down*3;swipe left*6;swipe up;swipe left*2",
        "swipe right;tap*5;seconds 4",
    };

    /// <summary>The script of p_moves: each move is followed by a second of play (two after a tap:
    /// its reload turn), or by the "seconds" that the moves give after it.</summary>
    public static string Moves(string p_moves)
    {
        string[] l_moves = p_moves.Split(';').SelectMany(m => Enumerable.Repeat(m.Split('*')[0], m.Contains('*') ? int.Parse(m.Split('*')[1]) : 1)).ToArray();
        return string.Concat(l_moves.Select((m, i) => m + ";" + (m.StartsWith("seconds") || (i + 1 < l_moves.Length && l_moves[i + 1].StartsWith("seconds")) ? "" : m == "tap" ? "seconds 2;" : "seconds 1;")));
    }

    public static string NewDir()
    {
        string l_dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(l_dir);
        return l_dir;
    }

    /// <summary>A save folder whose player data is at p_current, with the first p_unlocked levels
    /// unlocked and the crosses of the levels p_cross names collected; p_extra adds fields; p_count
    /// level entries.</summary>
    public static string Save(int p_current, int p_unlocked, Func<int, bool> p_cross = null, string p_extra = "", int p_count = 14)
    {
        string l_levels = string.Join(",", Enumerable.Range(0, p_count).Select(i => "{\"crossCollected\":" +
            (p_cross != null && p_cross(i) ? "true" : "false") + ",\"unlocked\":" + (i < p_unlocked ? "true" : "false") + "}"));
        string l_data = "{\"playMusic\":true,\"playSound\":true," + p_extra + "\"currentLevel\":" + p_current + ",\"levelData\":[" + l_levels + "]}";
        string l_dir = NewDir();
        File.WriteAllText(Path.Combine(l_dir, "playerprefs.json"), JsonSerializer.Serialize(new System.Collections.Generic.Dictionary<string, string> { { "PLAYER_DATA_1.0", l_data } }));
        return l_dir;
    }

    /// <summary>The saved player data (a JSON string inside the save file).</summary>
    public static JsonElement SavedData(string p_dir)
    {
        using JsonDocument l_file = JsonDocument.Parse(File.ReadAllText(Path.Combine(p_dir, "playerprefs.json")));
        return JsonDocument.Parse(l_file.RootElement.GetProperty("PLAYER_DATA_1.0").GetString()).RootElement;
    }

    /// <summary>Runs the player on p_script (commands split by ';') and returns what it printed.</summary>
    public static string Run(string p_script, string p_dir = null, string p_platform = "Android", string p_streaming = null, bool p_promotion = false)
    {
        p_dir = p_dir ?? NewDir();
        string l_script = Path.Combine(p_dir, "script.txt");
        File.WriteAllText(l_script, p_script.Replace(';', '\n'));
        ProcessStartInfo l_start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        l_start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        l_start.ArgumentList.Add(l_script);
        if (p_streaming != null) { l_start.ArgumentList.Add("--streaming-assets"); l_start.ArgumentList.Add(p_streaming); }
        l_start.Environment["GAME_DATA_DIR"] = p_dir;
        l_start.Environment["GAME_PLATFORM"] = p_platform;
        l_start.Environment["GAME_CROSS_PROMOTION"] = p_promotion ? "1" : "0";
        using Process l_process = Process.Start(l_start);
        var l_errors = l_process.StandardError.ReadToEndAsync();
        string l_output = l_process.StandardOutput.ReadToEnd();
        if (!l_process.WaitForExit(120000)) l_process.Kill();
        return l_output + l_errors.Result;
    }

    /// <summary>Boots the player in this process on p_level (the only level in a streaming-assets
    /// folder, named "Probe") up to its first idle turn; the engine state stays for the test.</summary>
    public static GameController Boot(string p_level)
    {
        string l_dir = NewDir(), l_levels = Path.Combine(l_dir, "levels");
        Directory.CreateDirectory(l_levels);
        File.WriteAllText(Path.Combine(l_levels, "01.json"), p_level);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", l_dir);
        Host.HostProgram.Run(new[] { "--streaming-assets", l_levels }, new StringReader(Play.Replace(';', '\n')), new StringWriter());
        GameController l_game = UnityEngine.Object.FindObjectOfType<GameController>();
        Assert.Equal("Probe", l_game.map.level.name);
        return l_game;
    }

    /// <summary>A 12 x 8 level, walls all round: the hunter at (1, 3) on a floor two cells wide, a
    /// pit one cell deep from x = 3 on, the rest empty.</summary>
    public const string ProbeLevel = "{\"level\":{\"name\":\"Probe\",\"width\":12,\"height\":8,\"startX\":1,\"startY\":3},\"layers\":{" +
        "\"tile\":\"TiledWallMC:13,-:10,TiledWallMC:2,-:10,TiledWallMC:2,-:10,TiledWallMC:2,-:10,TiledWallMC:2,-:10,TiledWallMC:4,-:8,TiledWallMC:13\"," +
        "\"entity\":\"-:61,PlayerMC,-:34\"},\"conn\":[],\"paths\":[]}";

    /// <summary>Asserts that p_parts appear in p_output in this order.</summary>
    public static void InOrder(string p_output, params string[] p_parts)
    {
        int l_at = 0;
        foreach (string l_part in p_parts)
        {
            int l_found = p_output.IndexOf(l_part, l_at, StringComparison.Ordinal);
            Assert.True(l_found >= 0, "not found in order: " + l_part + "\n" + p_output);
            l_at = l_found + l_part.Length;
        }
    }

    /// <summary>What each "show" printed, in order.</summary>
    public static string[] Shows(string p_output)
    {
        return p_output.Split("> show\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }
}
