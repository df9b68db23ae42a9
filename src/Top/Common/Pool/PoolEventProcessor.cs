using UnityEngine;

namespace Brarorix.Top.Common.Pool
{
    /// <summary>
    /// Pool twin of the Injectro ContextEventProcessor: the event called before an object goes
    /// back to its pool.
    /// </summary>
    public class PoolEventProcessor
    {
        public delegate void PoolEvent(GameObject returningObject);
    }
}
