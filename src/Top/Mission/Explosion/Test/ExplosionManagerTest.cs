/*
 * Play-mode test that explodes a Car-type blast at the origin of its scene and checks the result.
 * Colliders of objects flagged IsIgnored, inactive children included, are passed as ignored. Every
 * rigidbody must start with a speed of at most 1. After 0.2 seconds, the test counts bodies above
 * and below that speed and the number of dialer calls.
 */
using System.Collections;
using System.Collections.Generic;
using NSubstitute;
using NUnit.Framework;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.VFX;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.Explosion.Test
{
	public class ExplosionManagerTest : BaseLoadSceneForTest
	{
		protected override string SceneName => "ExplosionManagerTestScene";
		
		[UnityTest]
		public IEnumerator Explosion_Work_Correctly()
		{
			yield return LoadScene();

			var explManager = context.GetBean<IExplosionManager>();
			var objects = Object.FindObjectsOfType<TestExplodableObject>();
			var rBodyObjects = Object.FindObjectsOfType<Rigidbody>();
			
			var ignoredColliders = new List<Collider>();
			foreach (var o in objects)
			{
				if (o.IsIgnored)
				{
					// Passing true includes colliders on inactive children.
					ignoredColliders.AddRange(o.GetComponentsInChildren<Collider>(true));
				}
			}

			foreach (var rBody in rBodyObjects)
			{
				Assert.That(rBody.velocity.magnitude <= 1);
			}
			
			explManager.InitExplosion(ExplosionType.Car, Vector3.zero, ignoredColliders.ToArray());
			
			// Gives physics time to turn AddForce into velocity before speeds are compared.
			yield return new WaitForSeconds(.2f);
			
			var sleepingCount = 0;
			var movementCount = 0;
			foreach (var rBody in rBodyObjects)
			{
				if (rBody.velocity.magnitude <= 1)
				{
					sleepingCount++;
				}
				else
				{
					movementCount++;
				}
			}
			
			Assert.That(sleepingCount, Is.EqualTo(2));
			Assert.That(movementCount, Is.EqualTo(2));
			context.GetBean<IUniversalDialer>().Received(5).Dial<IExplodableManager>(Arg.Any<int>());
		}
	}

	public class TestExplodableObject : MonoBehaviour, IWithID
	{
		public bool IsIgnored;
		/// <summary>
		/// Static counter shared by all instances; the ID getter returns a new value on every read,
		/// so no two reads match.
		/// </summary>
		private static int id;

		public int ID => id++;
	}
}
