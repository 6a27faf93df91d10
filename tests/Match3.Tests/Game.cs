using System.IO;
using System.Reflection;
using Match3.Player;
using Mitaro.Obscuring;
using UnityEngine;
using ValviNia.Analytics.Tracker;
using UnityEngine.SceneManagement;
using ValviNia.Rooms;
using ValviNia.UI.Windows;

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
            RoomManager.LeftMenu = false;
            typeof(PopupQueue).GetField("_showing", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(PopupQueue).GetField("_queue", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Collections.Generic.Queue<Popup>());
            Scenes.Register();
            if (scene == null) SceneManager.LoadScene(0);
            else SceneManager.LoadScene(scene);
            Host.Frame();
        }
    }
}
