/*
 * Abstract component base with one DoWork member, which PrototypeBean overrides, so a test can
 * request a prototype by this base type.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    /// <summary>
    /// Implements IBean, so subclasses count as beans without declaring the interface themselves.
    /// </summary>
    public abstract class AbstractPrototypeBean : MonoBehaviour, IBean
    {
        public abstract string DoWork();
    }
}
