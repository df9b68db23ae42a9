/*
 * KnowALossBean relays every KnowALoss callback to an injected processor so tests can count it.
 * KnowALossProto is a separate type for use as a prototype watcher.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Integration
{
    public class KnowALossBean : MonoBehaviour, IKnowALoss
    {
        [Inject] IKnowALossProcessor processor;

        public void KnowALoss(GameObject lossGameObject, IBean lossBean)
        {
            processor.KnowALoss(lossGameObject, lossBean);
        }
    }

    public class KnowALossProto : KnowALossBean { }
}
