/*
 * Singleton bean that collects the types of the beans whose PostResolved ran, in the order they
 * called, so tests can check the sequence. Duplicate entries are kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Dependency
{
    [Singleton]
    public class CallOrder : MonoBehaviour, IBean
    {
        public IList<Type> Calls { get; set; }

        public CallOrder()
        {
            Calls = new List<Type>();
        }

        public void Call(Type caller)
        {
            Calls.Add(caller);
        }
    }
}
