/*
 * Example pool contract: objects are fetched by string name and returned as GameObjects.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Example
{
    public interface IPoolManager : IBean
    {
        GameObject GetFromPool(string name);
        void ReturnToPool(GameObject gameObject);
    }
}
