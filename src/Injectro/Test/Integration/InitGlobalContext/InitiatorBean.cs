/*
 * InitiatorBean is a singleton that takes one global and one local bean by injection and, once
 * resolved, logs whether the global context exists. InitiatorLocalBean is an empty bean that it
 * depends on.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test.Integration.InitGlobalContext
{
    [PostResolveDependency]
    [Singleton]
    public class InitiatorBean : MonoBehaviour, IInitiatorBean
    {
        [Inject] IInitableGlobalBean initableGlobalBean;
        [Inject] IInitiatorLocalBean initiatorLocalBean;

        public bool ReadyToWork()
        {
            return GlobalContext.Instance != null;
        }

        public void PostResolved()
        {
            Debug.Log("InitiatorBean is ready: " + ReadyToWork());
        }
    }

    public class InitiatorLocalBean : MonoBehaviour, IInitiatorLocalBean
    {

    }
}
