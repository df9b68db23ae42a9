/*
 * Tests of two shared pieces without a running game. The first is an event controller: it calls
 * only the listeners of the exact event type raised, and a listener may remove itself while an
 * event is being raised. The controller also listens for a scene-unload event from the scene
 * loader, and on that event it drops listeners added in the scene context and keeps those added as
 * global. The second is a slow-update process, which ticks once per period of fixed-update time,
 * or on the step after a tick is asked for.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.EventController.Test;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Global.LoadScene;
using NSubstitute;
using NUnit.Framework;

namespace Brarorix.Tests.Common
{
    public class CommonTests
    {
        private class OtherEvent : TestEvent
        {
        }

        [Test]
        public void Listeners_get_their_exact_event_and_may_remove_themselves_while_it_is_raised()
        {
            var controller = new EventController<TestEvent, TestEventParametrs>();
            var calls = new List<string>();
            Action<TestEventParametrs> once = null;
            once = args =>
            {
                calls.Add("once " + args.TestInt);
                // The expected list still holds "always 1" after this removal, so removing a
                // listener while the event is being raised does not skip the listeners after it.
                controller.RemoveListener<TestEvent>(once);
            };
            controller.AddListener<TestEvent>(once);
            controller.AddListener<TestEvent>(args => calls.Add("always " + args.TestInt));

            controller.RaiseEvent<TestEvent>(new TestEventParametrs { TestInt = 1 });
            controller.RaiseEvent<TestEvent>(new TestEventParametrs { TestInt = 2 });
            // OtherEvent derives from TestEvent, yet the expected list gains nothing here: a
            // TestEvent listener is not called for a subtype.
            controller.RaiseEvent<OtherEvent>();

            CollectionAssert.AreEqual(new[] { "once 1", "always 1", "always 2" }, calls);
        }

        [Test]
        public void A_scene_unload_drops_scene_listeners_and_keeps_global_ones()
        {
            var loader = Substitute.For<ILoadSceneManager>();
            Action<SceneEventParametrs> unload = null;
            // Arg.Do records the handler that the controller registers with the loader. It is set
            // up before the controller is built, so that registration is caught and unload can
            // then be called by hand.
            loader.AddListener<UnloadSceneEvent>(Arg.Do<Action<SceneEventParametrs>>(a => unload = a), EventContextType.Global);
            var controller = new EventController<TestEvent, TestEventParametrs>(loader, persistenceData: true);
            int scene = 0, global = 0;
            controller.AddListener<TestEvent>(args => scene++);
            controller.AddListener<TestEvent>(args => global++, EventContextType.Global);

            // The captured unload handler is called as if a scene had unloaded; only the listener
            // added with EventContextType.Global should still be called on the raise that follows.
            unload(new SceneEventParametrs());
            controller.RaiseEvent<TestEvent>();

            Assert.AreEqual(0, scene);
            Assert.AreEqual(1, global);
        }

        [Test]
        public void A_slow_update_ticks_once_per_period_or_when_asked()
        {
            int ticks = 0;
            var proc = new SlowUpdateProc(() => ticks++, 1f);
            // Five steps of 0.25 add up to 1.25 seconds against a period of 1, so exactly one tick
            // is expected.
            for (int i = 0; i < 5; i++) proc.ProceedOnFixedUpdate(0.25f);
            Assert.AreEqual(1, ticks);

            // Asking for a tick does not run it at once. It runs on the next fixed-update step,
            // even one of only 0.01, which makes two ticks.
            proc.CallTick(true);
            Assert.AreEqual(1, ticks);
            proc.ProceedOnFixedUpdate(0.01f);
            Assert.AreEqual(2, ticks);
        }
    }
}
