// The start: does the Unity player's part for the first scene. It registers the web-services stand-in
// and the levels, creates the preloader scene's objects (an AssetLoadManager with its GUIText), and runs
// frames, echoing Debug output, level loads and the preloader's text, until Application.Quit or the
// given number of seconds (default 3).
using System;
using System.Globalization;
using UnityEngine;
using WebServices;

static class Program
{
    static GUIText s_progress;

    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 3f;
        EngineHost.Echo = Console.WriteLine;
        GameServer.Install();
        EngineHost.RegisterLevel("Preloader", BuildPreloader);
        // Scenes are engine assets and are not written: the menu level loads empty.
        EngineHost.RegisterLevel("LoginMenu");
        Application.LoadLevel(0);

        string shown = null;
        float end = Time.time + seconds;
        while (Time.time < end && !EngineHost.QuitRequested)
        {
            EngineHost.Frame();
            if (s_progress && s_progress.text != shown) Console.WriteLine("Preloader:" + (shown = s_progress.text));
        }
        return EngineHost.Exceptions.Count == 0 ? 0 : 1;
    }

    static void BuildPreloader()
    {
        var go = new GameObject("Preloader");
        s_progress = go.AddComponent<GUIText>();
        go.AddComponent<AssetLoadManager>().gText = s_progress;
    }
}
