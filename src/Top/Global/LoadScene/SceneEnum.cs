/*
 * Scene categories with explicit, spaced values, and a serializable link that names a game mode
 * together with its mission scene and location scene.
 */
using System;

namespace Brarorix.Top.Global.LoadScene
{
    public enum SceneType
    {
        Menu     = 0,
        Shop     = 10,
        Mission  = 20,
        Location = 30
    }

    [Serializable]
    public struct SceneLink
    {
        [SelectiveString("GameModeName")]
        public string GameMode;
        [SelectiveString("BaseSceneNames")]
        public string MissionScene;
        [SelectiveString("LocationSceneNames")]
        public string LocationScene;
    }
}
