/*
 * Test bean mirroring IKnowALoss's signature while extending only IBean.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Integration
{
    public interface IKnowALossProcessor : IBean
    {
        void KnowALoss(GameObject lossGameObject, IBean lossBean);
    }
}
