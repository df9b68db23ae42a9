/*
 * A Unity play-mode test that loads a tutorial scene and moves the tutorial manager through three
 * agents in turn. For each agent it checks where the pointer sits and which agents carry an
 * Animator. PrepareToTest sets up a mock load-scene manager before the scene loads so that the
 * scene's LoadSceneEvent listener is captured. It then fires that listener itself, so scene
 * objects react as if a real load had finished. Each step waits a short scaled-time delay so
 * components get frames to react.
 */
using System.Collections;
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Concept.Global.Tutorial.Test;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using Assert = NUnit.Framework.Assert;
using Is = NUnit.Framework.Is;
using Vector3EqualityComparer = UnityEngine.TestTools.Utils.Vector3EqualityComparer;

namespace Brarorix.Top.Mission.Tutorial.Test
{
    public class TutorialManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get { return "TutorialManagerTestScene"; }
        }

        [UnityTest]
        public IEnumerator Passes_Scenario()
        {
            // The scene must be loaded and the captured load event fired before the context is
            // queried for the tutorial manager.
            yield return PrepareToTest();

            var Vector3Comparer = Vector3EqualityComparer.Instance;
            
            var tutorialManager = context.GetBean<ITutorialManager>();
            var testStuff = Object.FindObjectOfType<TutorialManagerTestStuff>();
            
            yield return new WaitForSeconds(0.1f);
            
            //First - phase
            tutorialManager.TutorialAgentFocus(testStuff.Agents[0]);
            yield return new WaitForSeconds(0.1f);

            // A null event argument stands in for a real press, so the agent's handler must not
            // need pointer event data.
            testStuff.Agents[0].GetComponent<ClickTutorialAgent>().OnPointerDown(null);
            yield return new WaitForSeconds(0.1f);
            
            // The three phases compare positions differently: a tolerant Vector3 comparer here,
            // exact Equals in phase two, and a distance under 0.00001 in phase three.
            Assert.That(
                Vector3Comparer.Equals(testStuff.Pointer.transform.position, testStuff.Agents[0].transform.position),
                Is.True);

            // Across the phases agent 1 is expected to have no Animator here, to have one while it
            // is focused, and to have none again once agent 2 is focused.
            Assert.That(testStuff.Agents[0].GetComponent<Animator>(), Is.Null);
            Assert.That(testStuff.Agents[1].GetComponent<Animator>(), Is.Null);

            // Releasing and then marking the agent processed finishes the phase before the next
            // agent is focused.
            testStuff.Agents[0].GetComponent<ClickTutorialAgent>().OnPointerUp(null);
            tutorialManager.TutorialAgentProcessed(testStuff.Agents[0]);

            //Second - phase
            tutorialManager.TutorialAgentFocus(testStuff.Agents[1]);
            yield return new WaitForSeconds(0.1f);

            testStuff.Agents[1].GetComponent<ClickTutorialAgent>().OnPointerDown(null);
            yield return new WaitForSeconds(0.1f);

            Assert.That(testStuff.Pointer.transform.position, Is.EqualTo(testStuff.Agents[1].transform.position));
            
            Assert.That(testStuff.Agents[1].GetComponent<Animator>(), Is.Not.Null);

            testStuff.Agents[1].GetComponent<ClickTutorialAgent>().OnPointerUp(null);
            tutorialManager.TutorialAgentProcessed(testStuff.Agents[1]);

            //Third - phase
            tutorialManager.TutorialAgentFocus(testStuff.Agents[2]);
            yield return new WaitForSeconds(0.1f);

            testStuff.Agents[2].GetComponent<ClickTutorialAgent>().OnPointerDown(null);
            yield return new WaitForSeconds(0.1f);
            
            Assert.That(
                Vector3.Distance(testStuff.Pointer.transform.position, testStuff.Agents[2].transform.position),
                Is.LessThan(0.00001f));
            
            Assert.That(testStuff.Agents[1].GetComponent<Animator>(), Is.Null);
            Assert.That(testStuff.Agents[2].GetComponent<Animator>(), Is.Null);

            testStuff.Agents[2].GetComponent<ClickTutorialAgent>().OnPointerUp(null);
            tutorialManager.TutorialAgentProcessed(testStuff.Agents[2]);
            
            // After the last agent is processed the pointer is expected to be hidden.
            Assert.That(testStuff.Pointer.gameObject.activeInHierarchy, Is.EqualTo(false));
        }

        private IEnumerator PrepareToTest()
        {
            // The mock must exist before LoadScene runs, so that scene objects registering for
            // LoadSceneEvent reach this stub.
            var mock = TestUtils.Mock<ILoadSceneManager>();

            System.Action<SceneEventParametrs> loadSceneEvent = null;
            mock.WhenForAnyArgs(manager => manager.AddListener<LoadSceneEvent>(
                    Arg.Any<System.Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info =>
                {
                    // info[0] is the first argument of AddListener, the callback itself. A later
                    // registration overwrites an earlier one.
                    loadSceneEvent = (System.Action<SceneEventParametrs>) info[0];
                });

            yield return LoadScene();

            yield return new WaitForSeconds(0.1f);

            // If nothing registered during loading, loadSceneEvent is still null and this call
            // throws a NullReferenceException.
            loadSceneEvent.Invoke(new SceneEventParametrs()
            {
                LoadMode = LoadSceneMode.Single,
                Scene = SceneManager.GetActiveScene()
            });
        }
    }
}
