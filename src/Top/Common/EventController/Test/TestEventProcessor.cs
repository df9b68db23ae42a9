/*
 * Test contract for the event controller: RaiseEvents takes an int test value, and
 * TestEventParametrs carries an int and a float to listeners.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.EventController.Test
{
    public interface IEventControllerTestManager : IBean, IEventController<TestEvent, TestEventParametrs>
    {
        void RaiseEvents(int testValue);
        EventController<TestEvent, TestEventParametrs> GetEventController();
    }

    public struct TestEventParametrs
    {
        public int TestInt;
        public float TestFloat;
    }
}
