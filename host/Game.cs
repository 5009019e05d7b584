using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Starts the game in a save folder and steps its frames, as the engine's player loop does.
    /// </summary>
    public static class Game
    {
        public const float FrameTime = 1f / 30f;

        public static void Start(string dataPath)
        {
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            SceneManager.LoadScene("MainMenu");
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameTime)
                Engine.Step(FrameTime);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (done())
                    return true;
                Engine.Step(FrameTime);
            }
            return done();
        }
    }
}
