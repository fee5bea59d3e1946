// The start: does the Unity player's part and no more. It sets the data folder, loads the boot
// scene and runs frames until the game quits or the given number of frames has run. It exits
// with 1 when a callback of the game threw.
using System;
using System.IO;
using UnityEngine;

namespace Revolution.Host
{
    public static class Program
    {
        private const float FRAME_TIME = 1f / 60f;

        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;

            Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Revolution");
            Boot.Start();

            for (int i = 0; i < frames && !Application.IsQuitting; i++)
            {
                EngineLoop.Step(FRAME_TIME);
            }

            Debug.Log("Stopped after " + EngineLoop.FrameCount + " frames in scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return EngineLoop.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
