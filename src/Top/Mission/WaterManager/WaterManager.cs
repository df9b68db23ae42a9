/*
 * Keeps a list of axis-aligned water boxes and classifies world positions by how far below the top
 * of the first containing box they sit. Once dependencies are resolved it checks the depth offsets
 * and can subscribe to scene loads. On each Location scene it collects boxes from helper
 * renderers, hides those helpers, and shows only the top-water objects. ToggleUnderwaterEffect
 * later swaps which water objects are active and switches the camera clear mode between colour and
 * skybox.
 */
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.Camera;

namespace Brarorix.Top.Mission.WaterManager
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
    public class WaterManager : MonoBehaviour, IWaterManager, IPostResolved
    {
        #region Serialized Fields

        [SerializeField] private bool findWaterOnStart = true;
        [SerializeField] private bool isDebugMode = true;

        /// <summary>
        /// All three offsets are distances below the top of a water box; PostResolved rejects any
        /// order other than walk &lt;= swim &lt;= underwater, so the bands stack from the surface
        /// downward.
        /// </summary>
        [SerializeField] private float walkOffset;
        [SerializeField] private float swimOffset;
        [SerializeField] private float underwaterOffset;

        [SerializeField] private Color underwaterCameraBackgroundColor;

        #endregion

        #region Injected Fields

        [Inject] private ILoadSceneManager loadSceneManager;

        [Inject] private ICameraManager cameraManager;

        [Inject] private IUnderwaterVisualEffect underwaterVisualEffect;

        #endregion

        #region Private Fields

        /// <summary>
        /// Areas only accumulate, including across scene loads, and the first box containing a
        /// point wins.
        /// </summary>
        private readonly List<Bounds> waterAreas = new List<Bounds>();

        /// <summary>
        /// Stays null until a Location scene has been processed, hence the null check in the toggle
        /// loop.
        /// </summary>
        private WaterObject[] waterObjects;

        /// <summary>
        /// Starts false, so a first call with false returns early and leaves the camera untouched.
        /// </summary>
        private bool currentUnderwaterEffectStatus;

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the lowest top among all areas, minus swimOffset; for tops 5 and 3 with swimOffset
        /// 1 it returns 2. With no areas it returns float.MinValue.
        /// </summary>
        public float GetWorldOceanLevel()
        {
            if (waterAreas.Count == 0)
            {
                Debug.LogWarning("There are no water in scene!");
                return float.MinValue;
            }
            var result = waterAreas[0].max.y;
            for (var i = 0; i < waterAreas.Count; i++)
            {
                if (waterAreas[i].max.y < result)
                {
                    result = waterAreas[i].max.y;
                }
            }

            return result - swimOffset;
        }

        public void ToggleUnderwaterEffect(bool status)
        {
            if(currentUnderwaterEffectStatus == status)
            {
                return;
            }

            // Exactly one of the two water object types ends up active.
            var activeType = status ? WaterObjectType.UnderWater : WaterObjectType.TopWater;

            for (var i = 0; waterObjects != null && i < waterObjects.Length; i++)
            {
                var o = waterObjects[i];
                o.GameObject.SetActive(o.Type == activeType);
            }
            if(status)
            {
                cameraManager.SetClearFlags(CameraClearFlags.Color);
                cameraManager.SetBackgroundColor(underwaterCameraBackgroundColor);
            }
            else
            {
                cameraManager.SetClearFlags(CameraClearFlags.Skybox);
            }

            underwaterVisualEffect.ToggleUnderwaterEffect(status);

            currentUnderwaterEffectStatus = status;
        }

        public bool IsInWater(Vector3 position)
        {
            // A miss is signalled by GetCurrentBounds returning default(Bounds), the zero-centre,
            // zero-size box.
            return GetCurrentBounds(position) != default;
        }

        public WaterInteractionType GetWaterInteractionType(Vector3 position)
        {
            return GetWaterInteractionType(position, out _);
        }

        public WaterInteractionType GetWaterInteractionType(Vector3 position, out float waterHeight)
        {
            var bounds = GetCurrentBounds(position);
            // Set even on a miss, in which case it is the default box's top, 0.
            waterHeight = bounds.max.y;
            // Example with top 10 and offsets 0.5, 1.5, 2: y 9.8 gives None, 9.0 Walking, 8.2
            // Swimming, and 7.5 Underwater.
            if(bounds == default || position.y > bounds.max.y - walkOffset)
            {
                return WaterInteractionType.None;
            }

            if(position.y > bounds.max.y - swimOffset && position.y <= bounds.max.y - walkOffset)
            {
                return WaterInteractionType.Walking;
            }

            if (position.y > bounds.max.y - underwaterOffset && position.y <= bounds.max.y - swimOffset)
            {
                return WaterInteractionType.Swiming;
            }

            return WaterInteractionType.Underwater;
        }

        public void AddBounds(Bounds bounds)
        {
            waterAreas.Add(bounds);
        }

        #endregion

        #region Unity Methods

        public void PostResolved()
        {
            // Throwing here also skips the scene-load subscription below.
            if (walkOffset > swimOffset || swimOffset > underwaterOffset)
            {
                throw new System.Exception("WaterManager: incorrect offset parameters");
            }

            if (findWaterOnStart)
            {
                loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoaded, EventContextType.Scene);
            }
        }

        #endregion

        #region Eventhandlers

        private void OnSceneLoaded(SceneEventParametrs sceneEvent)
        {
            // Only Location scenes contribute water areas.
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
            {
                return;
            }

            FindHelperBounds();
        }

        #endregion

        #region Private Methods

        private Bounds GetCurrentBounds(Vector3 position)
        {
            foreach (var a in waterAreas)
            {
                if (a.Contains(position))
                {
                    return a;
                }
            }

            return default;
        }

        private void FindHelperBounds()
        {
            var helper = FindObjectOfType<WaterHelper>();
            if (helper == null)
            {
                Debug.LogWarning("Can not find water objects in game location");
                return;
            }
            for (var i = 0; i < helper.GetHelpers().Length; i++)
            {
                var h = helper.GetHelpers()[i];
                var renderer = h.GetComponent<Renderer>();
                if (renderer == null) continue;

                // Bounds are read before the helper is deactivated.
                AddBounds(renderer.bounds);
                h.SetActive(false);
            }

            // Replaced on each Location load, while the areas from earlier loads stay in the list.
            waterObjects = helper.GetWaterObjects();

            // by default show water placed on top ocean level
            for (var i = 0; i < waterObjects.Length; i++)
            {
                var o = waterObjects[i];
                o.GameObject.SetActive(o.Type == WaterObjectType.TopWater);
            }

            // Also warns when every helper lacked a Renderer.
            if (waterAreas.Count == 0)
            {
                Debug.LogWarning("Can not find water objects in game location");
            }
        }

        private void OnDrawGizmos()
        {
            // Draws each registered area as a magenta cube.
            if (!isDebugMode) return;
            Gizmos.color = Color.magenta;
            foreach (var a in waterAreas)
            {
                Gizmos.DrawCube(a.center, a.size);
            }
        }

        #endregion
    }
}
