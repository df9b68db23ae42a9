/*
 * Keeps a list of pooled objects: after injection it takes ten named objects from the injected
 * pool, and each frame it returns to the pool any object that fails the active-sector check.
 */
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Example
{
    /// <summary>
    /// The injected pool manager is declared as a post-resolve dependency, so PostResolved can call
    /// it.
    /// </summary>
    [PostResolveDependency(typeof(IPoolManager))]
    public class SectorManager : MonoBehaviour, ISectorManager, IPostResolved
    {
        [Inject] private IPoolManager poolManager;
        private List<GameObject> controlledGameObjects = new List<GameObject>();
        
        private void Update()
        {
            // Walking the list backwards keeps the indices of unvisited entries valid while
            // RemoveAt shrinks it.
            for (var i = controlledGameObjects.Count - 1; i >= 0; i--)
            {
                var go = controlledGameObjects[i];

                if (!IsInActiveSector(go))
                {
                    poolManager.ReturnToPool(go);
                    controlledGameObjects.RemoveAt(i);
                }
            }
        }

        public void PostResolved()
        {
            for (int i = 0; i < 10; i++)
            {
                controlledGameObjects.Add(poolManager.GetFromPool($"Enemy {i}"));
            }
        }

        public bool IsInActiveSector(GameObject gObject)
        {
            // The object is not consulted, and each call reports it as outside the sector with
            // about a 1% chance, so objects leave gradually over frames.
            return Random.Range(0f, 1f) < 0.99f;
        }
    }
}
