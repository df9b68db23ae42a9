/*
 * Test bean interface with a single void DoWork method.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test
{
    public interface IMockedBean : IBean
    {
        void DoWork();
    }
}
