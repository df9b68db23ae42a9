/*
 * Test bean declaring PreReturned and PostResolved without extending the hook interfaces.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.Hooks
{
    public interface IHookProcessor : IBean
    {
        void PreReturned();
        void PostResolved();
    }
}
