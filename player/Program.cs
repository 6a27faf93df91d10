// The host example: a console program doing the Unity editor's part. It takes the start scene
// (`--scene NAME`, scene 0 when none is named) and turns typed commands into input.
using System;

namespace Match3.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = "Splashes";
            for (var i = 0; i < args.Length - 1; i++)
                if (args[i] == "--scene") scene = args[i + 1];
            Console.WriteLine("player: scene " + scene);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine("player: unknown command: " + line);
            }
            return 0;
        }
    }
}
