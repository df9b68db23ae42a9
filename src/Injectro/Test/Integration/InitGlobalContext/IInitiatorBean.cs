/*
 * Test bean whose ReadyToWork reports readiness as a bool.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.InitGlobalContext
{
    public interface IInitiatorBean : IBean
    {
        bool ReadyToWork();
    }
}
