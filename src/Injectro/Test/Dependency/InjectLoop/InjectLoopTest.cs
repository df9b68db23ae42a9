/*
 * Loads a scene whose three beans inject each other in a cycle and expects the context to log a
 * warning naming all three instead of post-resolving them.
 */
using System.Collections;
using Brarorix.Injectro.Test.Integration;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Dependency.InjectLoop
{
    public class InjectLoopTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "InjectLoopTest";
        

        [UnityTest]
        public IEnumerator InjectLoopFail()
        {
            // Error messages logged during the load will not fail the test.
            LogAssert.ignoreFailingMessages = true;
            // The expected warning must be registered before the load, and its text must match
            // exactly, including the bean order and the trailing separator.
            LogAssert.Expect (UnityEngine.LogType.Warning, "Can not post resolve beans: [InjectLoopBean1 (Brarorix.Injectro.Test.Dependency.InjectLoop.InjectLoopBean1), InjectLoopBean2 (Brarorix.Injectro.Test.Dependency.InjectLoop.InjectLoopBean2), InjectLoopBean3 (Brarorix.Injectro.Test.Dependency.InjectLoop.InjectLoopBean3), ].\nInjects loop found.");
            yield return LoadScene();
            yield return null;
        }
    }
}
