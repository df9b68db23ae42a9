/*
 * Test bean whose generic Add takes two T values and returns a T.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.MocksAutoCreationTest
{
    public interface IMockCalculator : IBean
    {
        T Add<T>(T arg1, T arg2);
    }
}
