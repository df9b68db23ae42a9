using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.Pool
{
    /// <summary>
    /// A pool per prefab: copies wait inactive under this manager, are handed out active and
    /// initialised, and come back deinitialised.
    /// </summary>
    [Singleton]
    public class PoolManager : MonoBehaviour, IPoolManager
    {
        /// <summary>
        /// Inactive copies waiting in each prefab's pool; the last one is reused first.
        /// </summary>
        private readonly Dictionary<GameObject, List<GameObject>> freeCopiesByPrefab = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// Every copy this manager created, handed out or not, with its prefab.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> prefabByCopy = new Dictionary<GameObject, GameObject>();

        private readonly HashSet<GameObject> copiesInUse = new HashSet<GameObject>();

        private readonly Dictionary<GameObject, PoolEventProcessor.PoolEvent> beforeReturnEvents = new Dictionary<GameObject, PoolEventProcessor.PoolEvent>();

        /// <summary>
        /// Tops the prefab's pool up to initialCount waiting copies.
        /// </summary>
        public void InitPoolingPrefab(GameObject prefab, int initialCount = 2)
        {
            if (prefab == null)
            {
                return;
            }

            List<GameObject> freeCopies = GetFreeCopies(prefab);
            while (freeCopies.Count < initialCount)
            {
                freeCopies.Add(CreateCopy(prefab));
            }
        }

        public T GetFromPool<T>(T prefabComponent) where T : Component
        {
            if (prefabComponent == null)
            {
                return null;
            }

            return ComponentOfCopy(prefabComponent, GetFromPool(prefabComponent.gameObject));
        }

        public T GetFromPool<T>(T prefabComponent, Vector3 position, Quaternion rotation) where T : Component
        {
            if (prefabComponent == null)
            {
                return null;
            }

            return ComponentOfCopy(prefabComponent, GetFromPool(prefabComponent.gameObject, position, rotation));
        }

        /// <summary>
        /// A waiting copy, or a new one when the pool is empty, taken out of this manager, made
        /// active and initialised. Null for a null prefab.
        /// </summary>
        public GameObject GetFromPool(GameObject prefab)
        {
            GameObject copy = TakeCopy(prefab);
            if (copy == null)
            {
                return null;
            }

            return HandOut(copy);
        }

        public GameObject GetFromPool(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject copy = TakeCopy(prefab);
            if (copy == null)
            {
                return null;
            }

            copy.transform.SetPositionAndRotation(position, rotation);
            return HandOut(copy);
        }

        public bool ReturnToPool(Component objComponent)
        {
            if (objComponent == null)
            {
                return false;
            }

            return ReturnToPool(objComponent.gameObject);
        }

        /// <summary>
        /// Deinitialises the copy, runs its before-return events, deactivates it and puts it back
        /// under this manager. False for an object that is not a handed-out copy of this pool, so
        /// a second return does nothing.
        /// </summary>
        public bool ReturnToPool(GameObject obj)
        {
            if (obj == null || !copiesInUse.Contains(obj))
            {
                return false;
            }

            foreach (IInitable initable in obj.GetComponentsInChildren<IInitable>(true))
            {
                initable.DeInit();
            }

            if (beforeReturnEvents.TryGetValue(obj, out PoolEventProcessor.PoolEvent poolEvent))
            {
                beforeReturnEvents.Remove(obj);
                poolEvent?.Invoke(obj);
            }

            obj.SetActive(false);
            obj.transform.SetParent(transform, false);

            copiesInUse.Remove(obj);
            GetFreeCopies(prefabByCopy[obj]).Add(obj);

            return true;
        }

        public bool ReturnToPoolWithDelay(Component objComponent, float timeDelay)
        {
            if (objComponent == null)
            {
                return false;
            }

            return ReturnToPoolWithDelay(objComponent.gameObject, timeDelay);
        }

        /// <summary>
        /// Checks only that the copy is handed out now; if it was returned before the delay ends,
        /// the later return does nothing.
        /// </summary>
        public bool ReturnToPoolWithDelay(GameObject obj, float timeDelay)
        {
            if (obj == null || !copiesInUse.Contains(obj))
            {
                return false;
            }

            StartCoroutine(ReturnToPoolAfterDelay(obj, timeDelay));
            return true;
        }

        /// <summary>
        /// The event runs once, just before the handed-out copy goes back to its pool. False for
        /// an object that is not handed out by this pool.
        /// </summary>
        public bool AddBeforeReturnEvent(GameObject obj, PoolEventProcessor.PoolEvent poolEvent)
        {
            if (obj == null || poolEvent == null || !copiesInUse.Contains(obj))
            {
                return false;
            }

            beforeReturnEvents.TryGetValue(obj, out PoolEventProcessor.PoolEvent events);
            beforeReturnEvents[obj] = events + poolEvent;
            return true;
        }

        /// <summary>
        /// The prefab the copy was made from, or null for an object this manager did not create.
        /// </summary>
        public GameObject PrefabOf(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            prefabByCopy.TryGetValue(obj, out GameObject prefab);
            return prefab;
        }

        private IEnumerator ReturnToPoolAfterDelay(GameObject obj, float timeDelay)
        {
            yield return new WaitForSeconds(timeDelay);

            ReturnToPool(obj);
        }

        private List<GameObject> GetFreeCopies(GameObject prefab)
        {
            if (!freeCopiesByPrefab.TryGetValue(prefab, out List<GameObject> freeCopies))
            {
                freeCopies = new List<GameObject>();
                freeCopiesByPrefab.Add(prefab, freeCopies);
            }

            return freeCopies;
        }

        /// <summary>
        /// A new inactive copy under this manager, registered as a copy of the prefab.
        /// </summary>
        private GameObject CreateCopy(GameObject prefab)
        {
            GameObject copy = Instantiate(prefab, transform, false);
            copy.SetActive(false);
            prefabByCopy.Add(copy, prefab);
            return copy;
        }

        /// <summary>
        /// The last waiting copy of the prefab (destroyed ones are dropped), else a new copy; the
        /// copy is marked as handed out.
        /// </summary>
        private GameObject TakeCopy(GameObject prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            List<GameObject> freeCopies = GetFreeCopies(prefab);
            GameObject copy = null;

            while (copy == null && freeCopies.Count > 0)
            {
                copy = freeCopies[freeCopies.Count - 1];
                freeCopies.RemoveAt(freeCopies.Count - 1);

                if (copy == null)
                {
                    prefabByCopy.Remove(copy);
                }
            }

            if (copy == null)
            {
                copy = CreateCopy(prefab);
            }

            copiesInUse.Add(copy);
            return copy;
        }

        private static GameObject HandOut(GameObject copy)
        {
            copy.transform.SetParent(null, true);
            copy.SetActive(true);

            foreach (IInitable initable in copy.GetComponentsInChildren<IInitable>(true))
            {
                initable.Init();
            }

            return copy;
        }

        /// <summary>
        /// The component of the copy that matches the prefab's component by its exact type.
        /// </summary>
        private static T ComponentOfCopy<T>(T prefabComponent, GameObject copy) where T : Component
        {
            if (copy == null)
            {
                return null;
            }

            return copy.GetComponent(prefabComponent.GetType()) as T;
        }
    }
}
