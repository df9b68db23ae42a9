/*
 * Component that injects ISaBean and IOnSceneBean, which in turn inject IInsideBean, so the three
 * types refer to one another.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    public class InsideBean : MonoBehaviour, IInsideBean
    {
        [Inject] public ISaBean saBean;
        [Inject] public IOnSceneBean onSceneBean;
    }
}
