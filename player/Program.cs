// The host example: a console program doing the Unity editor's part. It registers the scenes, loads the
// start scene (`--scene NAME`, scene 0 when none is named), runs frames and turns typed commands
// into input until `quit`, the end of input or Application.Quit.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Match3.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null;
            for (var i = 0; i < args.Length - 1; i++)
                if (args[i] == "--scene") scene = args[i + 1];
            Scenes.Register();
            if (scene != null) Host.LoadScene(scene);
            else
            {
                SceneManager.LoadScene(0);
                Host.Frame();
            }
            Host.Frame();
            string line;
            while (!Host.Quitting && (line = Console.ReadLine()) != null)
            {
                var output = Host.Command(line);
                if (output != "") Console.WriteLine(output);
            }
            Host.Quit();
            return 0;
        }
    }
}
