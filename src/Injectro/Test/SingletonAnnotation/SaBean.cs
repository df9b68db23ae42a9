/*
 * Component that keeps its injected IInsideBean private and returns it from GetBean, so a test can
 * read it.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.SingletonAnnotation
{
    public class SaBean : MonoBehaviour, ISaBean
    {
        [Inject] private IInsideBean insideBean;

        public IInsideBean GetBean()
        {
            return insideBean;
        }
    }
}
