/*
 * Test initiator extending IPostResolved: it creates objects by name, undoes them, and exposes an
 * IMockCalculator.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.MocksAutoCreationTest
{
    public interface ITestMocksCreationInitiator : IPostResolved, IBean
    {
        void CreateObject(string name);
        void UndoAll();
        IMockCalculator Calculator { get; }
    }
}
