/*
 * Play-mode tests that load a scene holding two CollisionEnterManagerTest objects. Each test
 * builds two bodies with DummyPresenter IDs 1 and 2 so that the upper one falls onto the lower.
 * After three real seconds, each manager must have received exactly one collision carrying the
 * other object's ID. The three cases vary where the colliders sit: on the root, on one child
 * reached through CollisionEnterRouter, and on two overlapping children per object.
 */
using System.Collections;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.UniversalDialing.Test
{
    public class UniversalDialerTest : Injectro.Test.Integration.BaseLoadSceneForTest
    {
        protected override string SceneName => "UniversalDialerTestScene";

        [UnityTest]
        public IEnumerator Managers_Handle_OnEnterCollision_From_Presenters_No_Child_Colliders()
        {
            yield return LoadScene();

            var testManager1 = GameObject.Find("CollisionEnterManagerTest1").GetComponent<CollisionEnterManagerTest>();
            var testManager2 = GameObject.Find("CollisionEnterManagerTest2").GetComponent<CollisionEnterManagerTest>();

            // The baseline is checked right after loading, before any test object exists, so later
            // counts come only from the objects created below.
            Assert.That(testManager1.receiveCount, Is.EqualTo(0));
            Assert.That(testManager2.receiveCount, Is.EqualTo(0));
            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(0));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(0));

            // IDs 1 and 2 differ from the starting otherIDRecieved of 0, so a match shows that a
            // collision set the value.
            int firstID = 1;
            int secondID = 2;

            var testObject1 = new GameObject();

            // Object 1 starts at height 3 with a Rigidbody, so gravity drops it onto object 2 at
            // height 1. Object 2 has a collider but no Rigidbody and stays in place.
            testObject1.transform.position = Vector3.up * 3;
            testObject1.AddComponent<Rigidbody>();
            testObject1.AddComponent<BoxCollider>();
            var presenter1 = testObject1.AddComponent<DummyPresenter>();
            presenter1.id = firstID;

            // Each manager is given its presenter only after the object is built.
            testManager1.myObject = testObject1.GetComponent<DummyPresenter>();

            var testObject2 = new GameObject();

            testObject2.transform.position = Vector3.up;

            testObject2.AddComponent<BoxCollider>();
            var presenter2 = testObject2.AddComponent<DummyPresenter>();
            presenter2.id = secondID;

            testManager2.myObject = testObject2.GetComponent<DummyPresenter>();

            // WaitForSecondsRealtime ignores the time scale, leaving three real seconds for the
            // fall and the contact.
            yield return new WaitForSecondsRealtime(3f);

            // Exactly one receive per manager, and each records the opposite object's ID.
            Assert.That(testManager1.receiveCount, Is.EqualTo(1));
            Assert.That(testManager2.receiveCount, Is.EqualTo(1));

            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(secondID));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(firstID));
        }

        [UnityTest]
        public IEnumerator Managers_Handle_OnEnterCollision_From_Presenters_With_Child_Colliders()
        {
            yield return LoadScene();

            var testManager1 = GameObject.Find("CollisionEnterManagerTest1").GetComponent<CollisionEnterManagerTest>();
            var testManager2 = GameObject.Find("CollisionEnterManagerTest2").GetComponent<CollisionEnterManagerTest>();

            Assert.That(testManager1.receiveCount, Is.EqualTo(0));
            Assert.That(testManager2.receiveCount, Is.EqualTo(0));
            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(0));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(0));

            int firstID = 1;
            int secondID = 2;

            var testObject1 = new GameObject();
            testObject1.transform.position = Vector3.up * 3;

            var presenter1 = testObject1.AddComponent<DummyPresenter>();
            presenter1.id = firstID;
            // The Rigidbody stays on the root while the BoxCollider sits on a child. The child's
            // router has the parent presenter as its receiver, so collisions reach the presenter
            // through the router.
            testObject1.AddComponent<Rigidbody>();

            var childObject1 = new GameObject();
            childObject1.transform.SetParent(testObject1.transform);
            // A zero local position puts the child collider exactly at the parent's position.
            childObject1.transform.localPosition = Vector3.zero;
            childObject1.AddComponent<BoxCollider>();
            var childCollider1 = childObject1.AddComponent<CollisionEnter.CollisionEnterRouter>();
            childCollider1.CollisionEnterReciever = testObject1.GetComponent<DummyPresenter>();

            testManager1.myObject = testObject1.GetComponent<DummyPresenter>();


            var testObject2 = new GameObject();
            testObject2.transform.position = Vector3.up;

            var presenter2 = testObject2.AddComponent<DummyPresenter>();
            presenter2.id = secondID;

            var childObject2 = new GameObject();
            childObject2.transform.SetParent(testObject2.transform);
            childObject2.transform.localPosition = Vector3.zero;
            childObject2.AddComponent<BoxCollider>();
            var childCollider2 = childObject2.AddComponent<CollisionEnter.CollisionEnterRouter>();
            // Object 2 is set up the same way but without a Rigidbody, so its child collider stays
            // static.
            childCollider2.CollisionEnterReciever = testObject2.GetComponent<DummyPresenter>();

            testManager2.myObject = testObject2.GetComponent<DummyPresenter>();

            yield return new WaitForSecondsRealtime(3f);

            Assert.That(testManager1.receiveCount, Is.EqualTo(1));
            Assert.That(testManager2.receiveCount, Is.EqualTo(1));

            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(secondID));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(firstID));
        }

        [UnityTest]
        public IEnumerator On_Collision_Enter_One_Call_In_Frame()
        {
            yield return LoadScene();

            var testManager1 = GameObject.Find("CollisionEnterManagerTest1").GetComponent<CollisionEnterManagerTest>();
            var testManager2 = GameObject.Find("CollisionEnterManagerTest2").GetComponent<CollisionEnterManagerTest>();

            Assert.That(testManager1.receiveCount, Is.EqualTo(0));
            Assert.That(testManager2.receiveCount, Is.EqualTo(0));
            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(0));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(0));

            int firstID = 1;
            int secondID = 2;

            var testObject1 = new GameObject();
            testObject1.transform.position = Vector3.up * 3;

            var presenter1 = testObject1.AddComponent<DummyPresenter>();
            presenter1.id = firstID;
            testObject1.AddComponent<Rigidbody>();

            // Two identical child colliders per object make the bodies touch through several
            // collider pairs in the same step. The expected count of one receive per manager
            // requires these contacts to be collapsed into a single call.
            for (int i = 0; i < 2; i++)
            {
                var childObject1 = new GameObject();
                childObject1.transform.SetParent(testObject1.transform);
                childObject1.transform.localPosition = Vector3.zero;
                childObject1.AddComponent<BoxCollider>();
                var childCollider1 = childObject1.AddComponent<CollisionEnter.CollisionEnterRouter>();
                childCollider1.CollisionEnterReciever = testObject1.GetComponent<DummyPresenter>();
            }


            testManager1.myObject = testObject1.GetComponent<DummyPresenter>();


            var testObject2 = new GameObject();
            testObject2.transform.position = Vector3.up;

            var presenter2 = testObject2.AddComponent<DummyPresenter>();
            presenter2.id = secondID;

            // The lower object gets the same two overlapping child colliders, each routed to its
            // presenter.
            for (int i = 0; i < 2; i++)
            {
                var childObject2 = new GameObject();
                childObject2.transform.SetParent(testObject2.transform);
                childObject2.transform.localPosition = Vector3.zero;
                childObject2.AddComponent<BoxCollider>();
                var childCollider2 = childObject2.AddComponent<CollisionEnter.CollisionEnterRouter>();
                childCollider2.CollisionEnterReciever = testObject2.GetComponent<DummyPresenter>();
            }


            testManager2.myObject = testObject2.GetComponent<DummyPresenter>();

            yield return new WaitForSecondsRealtime(3f);

            // Two routers per object yet still one receive each, which shows the duplicate
            // contacts did not produce extra calls.
            Assert.That(testManager1.receiveCount, Is.EqualTo(1));
            Assert.That(testManager2.receiveCount, Is.EqualTo(1));

            Assert.That(testManager1.otherIDRecieved, Is.EqualTo(secondID));
            Assert.That(testManager2.otherIDRecieved, Is.EqualTo(firstID));
        }
    }
}
