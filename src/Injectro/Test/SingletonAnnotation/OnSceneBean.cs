/*
 * The only class in this set marked [Singleton]; like OnSceneBean2 it injects IInsideBean and
 * ISaBean.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    [Singleton]
    public class OnSceneBean : MonoBehaviour, IOnSceneBean
    {
        [Inject] public IInsideBean insideBean;
        [Inject] public ISaBean saBean;
    }
}
