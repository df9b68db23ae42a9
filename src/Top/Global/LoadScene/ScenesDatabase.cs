/*
 * Asset holding the known scenes and the links between game modes and scenes, searched by linear
 * scans.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Global.LoadScene
{
    public class ScenesDatabase : ScriptableObject
    {
        [SerializeField]
        SceneContainer[] scenes;

        [SerializeField]
        SceneLink[] sceneLinks;

        public SceneContainer GetSceneContainerByName(string sceneName)
        {
            // Returns the first entry whose SceneName matches, so if a name appears twice only the
            // earlier entry is used.
            for (int i = 0; i < scenes.Length; i++)
            {
                SceneContainer sceneContainer = scenes[i];

                if (sceneContainer.SceneName == sceneName)
                {
                    return sceneContainer;
                }
            }

            // Unknown names give null; the lookups in LoadSceneManager turn that into an
            // exception.
            return null;
        }

        /// <summary>
        /// Unlike the scene lookup, the game-mode lookups throw when nothing matches instead of
        /// returning null.
        /// </summary>
        public SceneLink GetScenesForGameMode(string gameMode)
        {
            for (int i = 0; i < sceneLinks.Length; i++)
            {
                SceneLink sceneLink = sceneLinks[i];

                if (sceneLink.GameMode == gameMode)
                {
                    return sceneLink;
                }
            }

            throw new Exception($"Not found scenes for game mode '{gameMode}'.");
        }

        public string GetGameModeForMissionScene(string missionSceneName)
        {
            for (int i = 0; i < sceneLinks.Length; i++)
            {
                SceneLink sceneLink = sceneLinks[i];

                // Returns the game mode of the first link whose MissionScene matches.
                if (sceneLink.MissionScene == missionSceneName)
                {
                    return sceneLink.GameMode;
                }
            }

            throw new Exception($"Not found game mode for mission scene '{missionSceneName}'.");
        }
    }
}
