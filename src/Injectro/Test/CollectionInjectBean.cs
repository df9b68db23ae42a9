/*
 * Test MonoBehaviour bean implementing ICollectionInject, with injected ICollectionInject array
 * and single-instance fields.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test {
    public class CollectionInjectBean : MonoBehaviour, ICollectionInject, IBean {
        [Inject]
        public ICollectionInject[] arrayBeans;

        [Inject]
        public ICollectionInject self;
    }
}
