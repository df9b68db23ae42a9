/*
 * Source bean for most prototype tests; it injects an ITestBeanTwo and counts PostResolved and
 * KnowALoss calls in public int fields.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    [PostResolveDependency()]
    public class TestBean : MonoBehaviour, ITestBean, IKnowALoss, IPostResolved
    {
        [Inject]
        public ITestBeanTwo attrBeanInject;

        /// <summary>
        /// Raised by one on each PostResolved call.
        /// </summary>
        public int PostResolvedCount = 0;
        /// <summary>
        /// Raised by one on each KnowALoss call; neither parameter is read.
        /// </summary>
        public int KnowALossCall = 0;

        public void PostResolved()
        {
            PostResolvedCount += 1;
        }

        public void KnowALoss(GameObject lossGameObject, IBean lossBean)
        {
            KnowALossCall += 1;
        }

        public string DoWork2()
        {
            return "DoWork2";
        }

        public string DoWork()
        {
            return "DoWork";
        }
    }
}
