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
        int sceneArg = Array.IndexOf(args, "--scene");
        if (args.Length > 0 && sceneArg != 0) GameSettings.CurrentGameType = Enum.Parse<ProjectSelector.GameType>(args[0], true);

        SceneSetups.RegisterAll();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene " + scene.name + ", mode " + Common.GAME_MODE + "]");
        Engine.LoadScene(sceneArg >= 0 ? args[sceneArg + 1] : SceneSetups.Map);
        Engine.Frame();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            string cmd = line.Split(' ')[0], rest = line.Substring(cmd.Length).Trim();
            List<string> names = Names(rest);
            bool ok = true;
            switch (cmd)
            {
                case "click": ok = Engine.Click(Unquote(rest)); Engine.Frame(); break;
                case "tap": ok = Engine.Tap(Unquote(rest)); break;
                case "drag": ok = names.Count == 2 && Engine.Drag(names[0], names[1]); break;
                case "frames": Engine.Frames(int.Parse(rest)); break;
                case "wait": Engine.RunSeconds(float.Parse(rest)); break;
                case "dump": Console.Write(Engine.Dump()); break;
                case "quit": Engine.QuitRequested = true; break;
                default: Console.WriteLine("unknown command: " + cmd); break;
            }
            if (!ok) Console.WriteLine("nothing active named " + rest);
        }
        PlayerPrefs.Save();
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
            for (int i = 1; i < parts.Length; i += 2) list.Add(parts[i]);
        }
        else list.AddRange(s.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        return list;
    }
}
