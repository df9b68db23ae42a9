/*
 * Component that injects by concrete class, by interface, as an array and as an ICollection, so
 * every kind of injected field appears in one bean.
 */
using Brarorix.Injectro.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class SingletonBeanWithInjects : SingletonBeanWithInjectsBase
    {
        [Inject] public TestBean TestBean;
        [Inject] public ITestBean TestBeanByInterface;
        /// <summary>
        /// ITestBeanTwo is requested both as an array and as an ICollection, so both collection
        /// types are covered.
        /// </summary>
        [Inject] public ITestBeanTwo[] TestBeanTwoArray;
        [Inject] public ICollection<ITestBeanTwo> TestBeanTwoCollection;

        public string DoWork2()
        {
            return "DoWork2";
        }

        /// <summary>
        /// Overrides the base's virtual DoWork, so a call through the base type returns this
        /// string.
        /// </summary>
        public override string DoWork()
        {
            return "singletonBeanWithInjects.DoWork";
        }
    }
}
