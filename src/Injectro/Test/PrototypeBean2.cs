/*
 * Component that only counts callbacks: PostResolvedInvokeCount for PostResolved and KnowALossCall
 * for KnowALoss. Its DoWork does nothing.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    [PostResolveDependency()]
    public class PrototypeBean2 : MonoBehaviour, IKnowALoss, IPostResolved
    {
        public int PostResolvedInvokeCount;


        public int KnowALossCall;

        /// <summary>
        /// Neither parameter is used; each call only raises the counter by one.
        /// </summary>
        public void KnowALoss(GameObject lossGameObject, IBean lossBean)
        {
            KnowALossCall += 1;
        }

        public void DoWork()
        {
        }

        public void PostResolved()
        {
            PostResolvedInvokeCount += 1;
        }
    }
}
