// The host's part, in Unity's place: registers the scenes, loads the map scene (or the one named by
// --scene NAME), runs frames and reads the player's input from standard input, one command a line.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Host
{
    static int Main(string[] args)
    {
        List<string> options = new List<string>(args);
        GameServer.LeagueServer server = null;
        // Removing the flag also keeps it out of the options left over for the game type; a failed
        // server start is printed and the host runs on without one.
        if (!options.Remove("--no-server"))
        {
            try { server = new GameServer.LeagueServer(AnalyticsHandler.DatabaseURL); }
            catch (Exception e) { Console.WriteLine("game server not started: " + e.Message); }
        }
        // The scene name must follow the flag, and both are removed together so that the next
        // leftover option, if any, is read as the game type, case-insensitively.
        int sceneArg = options.IndexOf("--scene");
        string sceneName = sceneArg >= 0 ? options[sceneArg + 1] : SceneSetups.Map;
        if (sceneArg >= 0) options.RemoveRange(sceneArg, 2);
        if (options.Count > 0) GameSettings.CurrentGameType = Enum.Parse<ProjectSelector.GameType>(options[0], true);

        Engine.RealTime = true;
        SceneSetups.RegisterAll();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene " + scene.name + ", mode " + Common.GAME_MODE + "]");
        Engine.Frame(); // the splash frame before the first scene
        Engine.LoadScene(sceneName);
        Engine.Frame();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            // The first space-separated word is the command, and the remainder, trimmed, is its
            // argument; click and tap take it whole, drag and type split it with Names.
            string cmd = line.Split(' ')[0], rest = line.Substring(cmd.Length).Trim();
            List<string> names = Names(rest);
            bool ok = true;
            switch (cmd)
            {
                // Only click runs a frame after acting; tap leaves stepping to later frames or
                // wait commands.
                case "click": ok = Engine.Click(Unquote(rest)); Engine.Frame(); break;
                case "tap": ok = Engine.Tap(Unquote(rest)); break;
                case "drag": ok = names.Count == 2 && Engine.Drag(names[0], names[1]); break;
                case "type":
                    // Type needs two names, the active object that holds the InputField and the
                    // text, and ends the edit with that text as if it had been typed.
                    UnityEngine.UI.InputField field = names.Count == 2 ? Engine.FindActive(names[0])?.GetComponent<UnityEngine.UI.InputField>() : null;
                    ok = field != null;
                    if (ok) field.EndEdit(names[1]);
                    Engine.Frame();
                    break;
                case "frames": Engine.Frames(int.Parse(rest)); break;
                case "wait": Engine.RunSeconds(float.Parse(rest)); break;
                case "dump": Console.Write(Engine.Dump()); break;
                case "quit": Engine.QuitRequested = true; break;
                default: Console.WriteLine("unknown command: " + cmd); break;
            }
            // A false ok, from a missing target or a wrong name count, is reported with the whole
            // argument.
            if (!ok) Console.WriteLine("nothing active named " + rest);
        }
        // PlayerPrefs are saved on quit and at end of input, so counters written during play
        // persist.
        PlayerPrefs.Save();
        server?.Dispose();
        return 0;
    }

    static string Unquote(string s) => s.Trim().Trim('"');

    /// <summary>Splits "a b" or "\"a b\" \"c d\"" into names.</summary>
    static List<string> Names(string s)
    {
        List<string> list = new List<string>();
        if (s.Contains('"'))
        {
            string[] parts = s.Split('"');
            // Splitting on quotes leaves quoted text at odd indexes, for example "\"a b\" \"c d\""
            // gives "", "a b", " ", "c d", "", and indexes 1 and 3 are kept.
            for (int i = 1; i < parts.Length; i += 2) list.Add(parts[i]);
        }
        else list.AddRange(s.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        return list;
    }
}
