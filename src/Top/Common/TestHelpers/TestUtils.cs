/*
 * Test helpers that make NSubstitute mocks and wait for a number of rendered frames inside
 * coroutine tests.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using NSubstitute;
using UnityEngine;

namespace Brarorix.Top.Common.TestHelpers
{
    public static class TestUtils
    {
        public static T Mock<T>() where T : class, IBean
        {
            var instance = Substitute.For<T>();
            // Registers the substitute with Mocks under type T before returning it.
            Mocks.Add<T>(instance);
            return instance;
        }
        
        public static IEnumerator WaitForEndFrames(int ftameCount)
        {
            // Zero or a negative count yields nothing, so the coroutine ends at once.
            for (var i = 0; i < ftameCount; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
