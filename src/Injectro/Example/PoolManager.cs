/*
 * Minimal pool that creates a new named GameObject for every request and destroys returned
 * objects, so nothing is ever reused.
 */
using UnityEngine;

namespace Brarorix.Injectro.Example
{
    public class PoolManager : MonoBehaviour, IPoolManager
    {
        public GameObject GetFromPool(string name)
        {
            return new GameObject() {name = name};
        }

        public void ReturnToPool(GameObject gObject)
        {
            Destroy(gObject);
        }
    }
}
