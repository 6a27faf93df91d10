using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Match3.Player;
using Mitaro.Obscuring;
using ValviNia.UI.Windows;
using UnityEngine;
using TMPro;
using ValviNia.Game;
using Zenject;
using ValviNia.Analytics.Tracker;
using UnityEngine.SceneManagement;
using ValviNia.Rooms;
using ValviNia.SoundFX;

namespace Match3.Tests
{
    // Starts the game as the player does (its scenes, scene 0 unless another is named), each test on a
    // data folder of its own, and runs it past the splashes and the preloader.
    public static class Game
    {
        public static string Folder { get; private set; }

        // A new player: an empty data folder, an empty save table and no stored analytics events.
        public static void Start(string scene = null)
        {
            Launch(scene);
            Host.Wait(15);
        }

        // A new player's first frame: the start scene is loaded and nothing has run yet.
        public static void Launch(string scene = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Host.Reset(Folder);
            CryptedPrefs.DeleteAll();
            CachedPlayerPrefs.DeleteAll();
            Load(scene);
        }

        // The same player starting the game again: the save table is read back from PlayerPrefs.
        public static void Restart(string scene = null)
        {
            Host.Reset(Folder);
            CryptedPrefs.Read();
            Load(scene);
            Host.Wait(15);
        }

        static void Load(string scene)
        {
            // A new process: the game's statics that an earlier run left behind start as at first run.
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            RoomManager.LeftMenu = false;
            typeof(PopupQueue).GetField("_showing", flags).SetValue(null, false);
            ((Queue<Popup>)typeof(PopupQueue).GetField("_queue", flags).GetValue(null)).Clear();
            // No sound held back for its 0.2 s: the restart drops the tweens that empty this list.
            typeof(Sounds).GetField("_currentlyPlaying", flags).SetValue(null, new List<Track.Name>());
            Scenes.Register();
            if (scene == null) SceneManager.LoadScene(0);
            else SceneManager.LoadScene(scene);
            Host.Frame();
        }

        // The container of the level's scene ("Game").
        public static DiContainer Level => Object.FindObjectOfType<GameInstaller>().GetComponent<SceneContext>().Container;

        // The text shown at PATH or in its children.
        public static string Text(string path) => Host.Find(path).GetComponentInChildren<TextMeshProUGUI>().text;

        // What the game prints while the action runs.
        public static string Printed(System.Action action)
        {
            var console = System.Console.Out;
            var printed = new StringWriter();
            System.Console.SetOut(printed);
            try { action(); }
            finally { System.Console.SetOut(console); }
            return printed.ToString().Replace("\r", "");
        }
    }
}
