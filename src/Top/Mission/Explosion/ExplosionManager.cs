/*
 * Applies an explosion of a given type at a point. It looks up that type's parameters, finds
 * colliders in range that no other collider blocks, and scales force and damage down linearly with
 * distance. Objects whose root has an IWithID are sent to their IExplodableManager through the
 * dialer once per ID. Other objects get a rigidbody push once per body. Then it emits VFX and
 * sound and registers a battlefield source. The result lists and collider buffer are reused
 * between calls, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Explosion
{
	[Singleton]
	public class ExplosionManager : MonoBehaviour, IExplosionManager
	{
		private const string IgnoreForceTag = "IgnoreExplosionForce";
		private const float AdditionalRangeCoefForBf = 1.5f;

		[SerializeField] private LayerMask explosionLayerMask;
		[SerializeField] private LayerMask checkHidingLayerMask;

		[SerializeField] private ExplosionParametrs[] explosionParametrs;

		[Inject] private IVFXManager vfxManager;
		[Inject] private ISoundManager soundManager;
		[Inject] private IUniversalDialer universalDialer;
		[Inject] private IBattlefieldManager battlefieldManager;

		private readonly SizedExplosionParametrs vfxParametrs = new SizedExplosionParametrs();

		/// <summary>
		/// Holds at most 50 overlap results; colliders past that in a single query are not
		/// processed.
		/// </summary>
		private readonly Collider[] hittedColliders = new Collider[50];
		private readonly List<int> hittedIds = new List<int>(10);
		private readonly List<Rigidbody> hittedBodies = new List<Rigidbody>(10);
		private readonly List<IgnoredCollider> cachedColliders = new List<IgnoredCollider>(10);

		public void InitExplosion(ExplosionType explosionType, Vector3 point, Collider[] ignoredColliders = null)
		{
			var eParams = GetExplosionByType(explosionType);
			hittedIds.Clear();
			hittedBodies.Clear();
			cachedColliders.Clear();

			if (eParams.Range > 0)
			{
				// Caller-given colliders are moved to layer 4 for the query, and their original
				// layers are cached so the loop after the hit pass can restore them.
				if (ignoredColliders != null)
				{
					foreach (var ignoredCol in ignoredColliders)
					{
						cachedColliders.Add(new IgnoredCollider() { Collider = ignoredCol, CachedLayer = ignoredCol.gameObject.layer });
						ignoredCol.gameObject.layer = 4;
					}
				}
				
				var hitCount = Physics.OverlapSphereNonAlloc(point, eParams.Range, hittedColliders, explosionLayerMask,
					QueryTriggerInteraction.Ignore);
				for (var i = 0; i < hitCount; i++)
				{
					var coll = hittedColliders[i];
					Vector3 colliderPoint;
					// Unity's ClosestPoint supports only primitive and convex mesh colliders, so
					// mesh colliders use the closest point on their bounds instead.
					if (coll is MeshCollider)
					{
						colliderPoint = coll.ClosestPointOnBounds(point);
					}
					else
					{
						colliderPoint = coll.ClosestPoint(point);
					}
					if (IsTargetHided(point, colliderPoint, coll)) continue;
					
					var dirToEpl = colliderPoint - point;
					var dist = dirToEpl.magnitude;
					dirToEpl.Normalize();
					// Linear falloff: with Range 10 and a closest point 4 away, force is 0.6, so
					// MaxDamage 100 gives 60 damage. If the point is inside the collider, dist is
					// 0 and Normalize leaves a zero push direction.
					var force = 1f - dist / eParams.Range;
					var maxForce = eParams.MaxForce * force;
					var maxDamage = eParams.MaxDamage * force;

					// Lookup is on the root transform, so every collider of a compound object maps
					// to the same ID; hittedIds keeps that object from being exploded more than
					// once.
					var withID = coll.transform.root.GetComponent<IWithID>();
					if (withID == null)
					{
						if (!coll.CompareTag(IgnoreForceTag))
						{
							var rigid = coll.attachedRigidbody;
							if (rigid != null && !hittedBodies.Contains(rigid))
							{
								hittedBodies.Add(rigid);
								rigid.AddForce(dirToEpl * maxForce, eParams.ApplyForceMode);
							}
						}
						continue;
					}

					if (hittedIds.Contains(withID.ID)) continue;
					universalDialer.Dial<IExplodableManager>(withID.ID)
						.Explode(withID.ID, dirToEpl, maxDamage, eParams.DmgType, maxForce, eParams.ApplyForceMode);
					hittedIds.Add(withID.ID);

				}
			}

			for (int i = 0; i < cachedColliders.Count; i++)
			{
				var ignoredCol = cachedColliders[i];
				ignoredCol.Collider.gameObject.layer = ignoredCol.CachedLayer;
			}

			// Runs even when Range is not positive, so effects, sound and battlefield registration
			// still happen without any hits.
			vfxParametrs.Set(eParams.EffectType);
			vfxParametrs.Set(point, eParams.Range);
			vfxManager.EmitEffect(vfxParametrs);

			soundManager.Play(eParams.SoundType, point);

			battlefieldManager.RegisterSource(-1, BfSourceType.Explosion, point,
				eParams.Range * AdditionalRangeCoefForBf);
		}

		/// <summary>
		/// First matching entry wins; a missing type throws before any buffer is touched.
		/// </summary>
		private ExplosionParametrs GetExplosionByType(ExplosionType explosionType)
		{
			for (var i = 0; i < explosionParametrs.Length; i++)
			{
				var item = explosionParametrs[i];
				if (item.Type == explosionType)
				{
					return item;
				}
			}

			throw new Exception($"Not found explosion parametrs for type '{explosionType}'.");
		}

		/// <summary>
		/// Counts as hidden only when the line first hits some other collider; hitting the target
		/// itself or nothing leaves it exposed.
		/// </summary>
		private bool IsTargetHided(Vector3 explosionPoint, Vector3 targetPoint, Collider coll)
		{
			if (Physics.Linecast(explosionPoint, targetPoint, out RaycastHit hit, checkHidingLayerMask))
			{
				return (hit.collider != coll);
			}

			return false;
		}

		[Serializable]
		private struct ExplosionParametrs
		{
			public ExplosionType Type;
			public float Range;
			public float MaxDamage;
			public float MaxForce;
			public ForceMode ApplyForceMode;
			public DamageType DmgType;
			[SelectiveString("VisualEffect")]
			public string EffectType;
			[SelectiveString("SoundTypes")]
			public string SoundType;
		}

		private struct IgnoredCollider
		{
			public Collider Collider;
			public int CachedLayer;
		}
	}
}
