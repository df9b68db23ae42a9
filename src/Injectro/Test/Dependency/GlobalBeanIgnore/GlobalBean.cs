/*
 * Bean that declares the scene bean as a post-resolve dependency while the scene bean declares
 * this one, and only logs when post-resolved.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Dependency.GlobalBeanIgnore
{
    [PostResolveDependency(typeof(SceneBean))]
    public class GlobalBean : MonoBehaviour, IPostResolved
    {
        public void PostResolved()
        {
            Debug.Log("GlobalBean.PostResolved");
        }
    }
}
