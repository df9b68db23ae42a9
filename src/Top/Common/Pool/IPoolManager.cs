/*
 * Pool contract: prefabs are registered for pooling, and instances are taken by prefab or prefab
 * component, with an optional position and rotation. They are returned immediately or after a
 * delay, with bool results. IInitable pairs Init with DeInit.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.Pool
{
    public interface IInitable
    {
        void Init();
        void DeInit();
    }

    public interface IPoolManager : IBean
    {
        /// <summary>
        /// initialCount defaults to 2, as in the Injectro context's InitPoolingPrefab.
        /// </summary>
        void InitPoolingPrefab(GameObject prefab, int initialCount = 2);
        
        /// <summary>
        /// The component overloads take and return the same type T, constrained to Component.
        /// </summary>
        T GetFromPool<T>(T prefabComponent) where T : Component; 
        T GetFromPool<T>(T prefabComponent, Vector3 position, Quaternion rotation) where T : Component;
        
        GameObject GetFromPool(GameObject prefab);
        GameObject GetFromPool(GameObject prefab, Vector3 position, Quaternion rotation);

        bool ReturnToPool(Component objComponent);
        bool ReturnToPool(GameObject obj);

        bool ReturnToPoolWithDelay(Component objComponent, float timeDelay);
        bool ReturnToPoolWithDelay(GameObject obj, float timeDelay);

        bool AddBeforeReturnEvent(GameObject obj, PoolEventProcessor.PoolEvent poolEvent);

        GameObject PrefabOf(GameObject obj);
    }
}
