/*
 * Has the same two injected fields as OnSceneBean but no [Singleton] mark, so the two can be
 * compared.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    public class OnSceneBean2 : MonoBehaviour, IOnSceneBean2
    {
        [Inject] public IInsideBean insideBean;
        [Inject] public ISaBean saBean;
    }
}
