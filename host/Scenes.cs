using UnityEngine;

namespace Host
{
    /// <summary>
    /// The engine's part of the game: the builders of the two scenes the Unity editor held.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("MainMenu", MainMenuScene.Build);
            Engine.RegisterScene("GameScene", GameScene.Build);
        }
    }
}
