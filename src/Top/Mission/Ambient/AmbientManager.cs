/*
 * Caches a location's box sounds and point sounds each time a location scene loads, then checks
 * the player's position every four seconds to choose one ambient sound. The player position is
 * read on the main thread, and the choice is made inside an external-thread run. Any change is
 * posted back through the main-thread executor, which then plays or crossfades the sound. A box
 * that contains the player takes precedence; otherwise the nearest point sound wins. curAmbientID
 * and curAmbientString carry the playing sound from one check to the next, and Update does nothing
 * until a location has loaded.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.ExternalThreadExecuter;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Ambient
{
    [Singleton]
    public class AmbientManager : MonoBehaviour, IAmbientManager
    {
        [Inject] 
        private ISoundManager soundManager;
        [Inject]
        private IDatabaseManager databaseManager;
        [Inject]
        private ILoadSceneManager loadSceneManager;
        [Inject]
        private IPlayerManager playerManager;
        [Inject]
        private IExternalThreadExecuter externalThreadExecuter;
        [Inject]
        private IMainThreadExecutor mainThreadExecutor;

        /// <summary>
        /// Seconds between checks; updateTimer starts at zero, so the first check runs on the first
        /// frame after a location loads.
        /// </summary>
        private const float ambientUpdateTime = 4f;
        private const float crossfadeTime = 2f;

        /// <summary>
        /// -1 means nothing has been started yet, which makes ChangeAmbient call Play instead of
        /// CrossfadeTo.
        /// </summary>
        private int curAmbientID = -1;

        private float updateTimer;

        private string curAmbientString;
        private System.Collections.Generic.List<BoundSound> BoundSoundList;
        private System.Collections.Generic.List<PointSound> PointSoundList;
        private bool locationLoaded;

        public void PostResolved()
        {
            // The listener is registered with the Scene event context.
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Scene);
        }

        private void OnSceneLoad(SceneEventParametrs e)
        {
            // Loads of non-location scenes leave the cached lists and the locationLoaded flag
            // untouched.
            if (e.SceneContainer.SceneType != SceneType.Location) return;
            
            // The current location name is the database key; each later location load replaces
            // both lists.
            LocationAmbient info = databaseManager.GetInfo<LocationAmbient>(loadSceneManager.GetCurrentLocationName());
            BoundSoundList = info.BoundSoundList;
            PointSoundList = info.PointSoundList;
            locationLoaded = true;
        }

        void Update()
        {
            if(!locationLoaded) return;
            // Counts scaled time down, so a check runs once per ambientUpdateTime seconds rather
            // than once per frame.
            if (updateTimer > 0)
            {
                updateTimer -= Time.deltaTime;
                return;
            }

            UpdateAmbient();
            updateTimer = ambientUpdateTime;
        }

        void UpdateAmbient()
        {
            // Read here on the main thread and captured by value into the worker action.
            Vector3 playerPosition = playerManager.GetPlayerPosition();

            externalThreadExecuter.Run(info =>
            {
                string newAmbientString;
                if (TryGetCurrentBound(playerPosition, out newAmbientString))
                {
                    // A change is posted only when the chosen string differs from the one playing,
                    // so staying in the same box causes no restart or crossfade.
                    if (newAmbientString != curAmbientString) mainThreadExecutor.Run(() => ChangeAmbient(newAmbientString), EventContextType.Scene);
                }
                else
                {
                    // No box contains the player, so the nearest point sound is used instead.
                    newAmbientString = GetClosestPointSound(playerPosition);
                    if (newAmbientString == curAmbientString) return;
                    mainThreadExecutor.Run(() => ChangeAmbient(newAmbientString), EventContextType.Scene);
                }
            }, EventContextType.Scene);
        }

        void ChangeAmbient(string newSoundString)
        {
            // The first sound is started with Play; every later change crossfades from the current
            // ID over crossfadeTime and keeps the ID that CrossfadeTo returns.
            if (curAmbientID < 0)
                curAmbientID = soundManager.Play(newSoundString, 1);
            else
                curAmbientID = soundManager.CrossfadeTo(curAmbientID, newSoundString, crossfadeTime);

            // This runs on the main thread, and the next worker check compares against this value.
            curAmbientString = newSoundString;
        }

        /// <summary>
        /// Scans by squared distance, which is enough for comparison without a square root, and
        /// expects PointSoundList to contain at least one entry. Because only strictly larger
        /// distances are skipped, a tie goes to the later entry: with the player at the origin and
        /// points at (1,0,0) then (-1,0,0), both give 1 and the second point is chosen.
        /// </summary>
        private string GetClosestPointSound(Vector3 position)
        {
            PointSound res = null;
            float range = float.MaxValue;

            for (var i = 0; i < PointSoundList.Count; i++)
            {
                PointSound pointSound = PointSoundList[i];
                float rangeMag = (position - pointSound.Position).sqrMagnitude;
                if (rangeMag > range) continue;
                res = pointSound;
                range = rangeMag;
            }

            return res.SoundString;
        }

        /// <summary>
        /// Returns the first box in list order that contains the position, so list order settles
        /// overlapping boxes.
        /// </summary>
        private bool TryGetCurrentBound(Vector3 position, out string boundSound)
        {
            for (var i = 0; i < BoundSoundList.Count; i++)
            {
                BoundSound boundSoundComponent = BoundSoundList[i];
                if (!IsInBounds(position, boundSoundComponent.Min, boundSoundComponent.Max)) continue;
                boundSound = boundSoundComponent.SoundString;
                return true;
            }

            boundSound = string.Empty;
            return false;
        }

        /// <summary>
        /// All comparisons are strict, so a point on a face counts as outside: with Min (-1,-1,-1)
        /// and Max (1,1,1), the point (1,0,0) is not in bounds.
        /// </summary>
        private static bool IsInBounds(Vector3 point, Vector3 min, Vector3 max)
        {
            return point.x > min.x &&
                   point.x < max.x &&
                   point.y > min.y &&
                   point.y < max.y &&
                   point.z > min.z &&
                   point.z < max.z;
        }
    }
}
