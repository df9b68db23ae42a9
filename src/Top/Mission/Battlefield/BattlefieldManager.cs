/*
 * Groups sphere-shaped sources reported by creators into battlefields, where each battlefield is a
 * sphere enclosing its member sources, and merges battlefields that overlap. RegisterSource
 * creates or refreshes a source, attaches it to the first battlefield it touches or to a new one
 * with a runtime ID, and recomputes the enclosing sphere. A slow update driven from FixedUpdate
 * drops sources that have not been refreshed within SourceLifeTime. On each tick it also
 * sphere-casts one battlefield, in round-robin order, and dials IBattlefieldReact on every hit
 * object that has an ID. Sources and battlefields reference each other: a source's BattlefieldLink
 * should name the battlefield whose MemberSources list holds it.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;

namespace Brarorix.Top.Mission.Battlefield
{
    [Singleton]
    public class BattlefieldManager : MonoBehaviour, IBattlefieldManager, IPostResolved
    {
        /// <summary>
        /// One reported area; single types reuse one Source per creator and type, while every other
        /// type adds a new Source on each call.
        /// </summary>
        private class Source
        {
            public int CreatorID;
            public BfSourceType SourceType;
            public Vector3 Center;
            public float Radius;
            /// <summary>
            /// Time.time of the last registration; UpdateSources removes the source once more than
            /// SourceLifeTime has passed since then.
            /// </summary>
            public float LastUpdateTime;
            public Battlefield BattlefieldLink;
        }

        /// <summary>
        /// Center and Radius are always rebuilt from the member sources by RecalculateBattlefield,
        /// never set independently.
        /// </summary>
        private class Battlefield
        {
            public readonly int ID;
            public Vector3 Center;
            public float Radius;
            public readonly List<Source> MemberSources = new List<Source>();

            public Battlefield(int id, Vector3 center, float radius)
            {
                ID = id;
                Center = center;
                Radius = radius;
            }
            
            public bool ContainsMemberWithID(int id)
            {
                for (int i = 0; i < MemberSources.Count; i++)
                {
                    Source source = MemberSources[i];
                    if (source.CreatorID == id) return true;
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// A source registered at t=10 is removed by the first slow update after t=11.
        /// </summary>
        private const float SourceLifeTime = 1f;
        private const float SlowUpdatePeriod = 0.25f;
        
        [SerializeField]
        private LayerMask overlapLayerMask;
        [SerializeField]
        private bool isDebug;
        [Inject]
        private IUniversalDialer universalDialer;
        [Inject]
        private IRuntimeGeneratorID runtimeGeneratorID;

        private readonly List<Source> sources = new List<Source>(10);
        private readonly List<Battlefield> battlefields = new List<Battlefield>(4);
        private readonly Collider[] overlapResults = new Collider[20];
        /// <summary>
        /// Types that keep a single Source per creator; any other type, such as PlayerShootHit in
        /// the tests, creates a new Source on every call.
        /// </summary>
        private readonly BfSourceType[] singleTypes = new BfSourceType[]
        {
            BfSourceType.PlayerPoliceAttention,
            BfSourceType.PlayerShoot,
            BfSourceType.NPCShoot,
            BfSourceType.PlayerInDangerArea,
        };

        private SlowUpdateProc slowUpdateProc;
        /// <summary>
        /// Round-robin cursor into battlefields, wrapped in UpdateBattlefields because the list can
        /// shrink between ticks.
        /// </summary>
        private int currentProcessedBfIndex;
        
        public void PostResolved()
        {
            // FixedUpdate calls into slowUpdateProc, so it would throw on a null reference if it
            // ran before this assignment.
            slowUpdateProc = new SlowUpdateProc(SlowUpdate, SlowUpdatePeriod);
        }

        public void RegisterSource(int creatorID, BfSourceType sourceType, Vector3 point, float radius)
        {
            Source source = null;

            // Looks for an existing source with the same creator and type, so it is moved instead
            // of duplicated.
            if (IsSingleSourceType(sourceType))
            {
                for (int i = 0; i < sources.Count; i++)
                {
                    Source element = sources[i];
                    if (element.SourceType != sourceType) continue;
                    if (element.CreatorID != creatorID) continue;
                    source = element;
                    break;
                }
            }

            if (source == null)
            {
                source = new Source() { CreatorID = creatorID, SourceType = sourceType };
                sources.Add(source);
            }

            // The new position has to be stored before GetBattlefieldForSource, which tests the
            // updated sphere.
            source.Center = point;
            source.Radius = radius;
            source.LastUpdateTime = Time.time;

            Battlefield battlefield = GetBattlefieldForSource(source);
            // Still touching its current battlefield, so only the sphere needs rebuilding from the
            // moved member.
            if (battlefield == source.BattlefieldLink)
            {
                RecalculateBattlefield(source.BattlefieldLink);
            }
            else
            {
                // Detaching can delete the old battlefield if this source was its only member.
                if (source.BattlefieldLink != null)
                {
                    RemoveSourceFromBattlefield(source, source.BattlefieldLink);
                    source.BattlefieldLink = null;
                }
                
                source.BattlefieldLink = battlefield;
                // GetBattlefieldForSource may have just created this battlefield empty; adding the
                // source here gives it its first member.
                AddSourceInBattlefield(source, source.BattlefieldLink);
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, and throws for an unknown or already
        /// removed battlefield ID.
        /// </summary>
        public void GetBattlefieldMembers(int battlefieldID, ref List<BattlefieldMemberInfo> members)
        {
            Battlefield bf = GetBattlefieldByID(battlefieldID);
            if (bf == null) throw new Exception($"Not found battlefield with id '{battlefieldID}'.");
            
            for (int i = 0; i < bf.MemberSources.Count; i++)
            {
                Source source = bf.MemberSources[i];
                members.Add(new BattlefieldMemberInfo(source.CreatorID, source.SourceType, source.Center, source.Radius));
            }
        }

        public void ResetAllBattlefields()
        {
            // Drops both lists outright; any Source objects still held elsewhere keep their stale
            // links.
            sources.Clear();
            battlefields.Clear();
        }

        public int GetBattlefieldsCount()
        {
            return battlefields.Count;
        }

        private void FixedUpdate()
        {
            slowUpdateProc.ProceedOnFixedUpdate();
        }

        private void SlowUpdate()
        {
            UpdateSources();
            UpdateBattlefields();
        }

        private void UpdateSources()
        {
            if (sources.Count == 0) return;

            // Walks backwards because removing a source can shrink both this list and
            // battlefields.
            for (int i = sources.Count - 1; i >= 0; i--)
            {
                Source source = sources[i];
                if (Time.time - source.LastUpdateTime > SourceLifeTime)
                {
                    RemoveSourceFromBattlefield(source, source.BattlefieldLink);
                    sources.Remove(source);
                }
            }
        }

        private void UpdateBattlefields()
        {
            if (battlefields.Count == 0) return;
            // Wraps the cursor after merges or removals: with the index at 3 and two battlefields
            // left, 3 % 2 = 1 is processed.
            currentProcessedBfIndex %= battlefields.Count;
            Battlefield bf = battlefields[currentProcessedBfIndex];
            ProcessBattlefield(bf);
            currentProcessedBfIndex++;
        }

        private void ProcessBattlefield(Battlefield bfForProcess)
        {
            // Trigger colliders are ignored, and at most overlapResults.Length (20) hits are
            // reported per tick.
            int count = Physics.OverlapSphereNonAlloc(bfForProcess.Center, bfForProcess.Radius, overlapResults, overlapLayerMask,
                QueryTriggerInteraction.Ignore);
            for (int i = 0; i < count; i++)
            {
                // The ID is looked up on the collider's root object.
                IWithID obj = overlapResults[i].transform.root.GetComponent<IWithID>();
                if (obj == null) continue;

                // Each hit collider produces its own dial, so several colliders on one root dial
                // the same ID several times. The flag tells the receiver whether that ID is also a
                // creator of one of the battlefield's sources.
                IBattlefieldReact react = universalDialer.Dial<IBattlefieldReact>(obj.ID);
                react.IDInBattlefield(obj.ID, bfForProcess.ID, bfForProcess.ContainsMemberWithID(obj.ID), bfForProcess.Center, bfForProcess.Radius);
            }
        }

        /// <summary>
        /// For the source's own battlefield, the sphere is taken without this source, so a moved
        /// source does not stay attached just because its old position enlarged the sphere. When
        /// the source is the only member, that sphere is the battlefield's current one, which still
        /// reflects the source's previous position.
        /// </summary>
        private Battlefield GetBattlefieldForSource(Source source)
        {
            Battlefield ret = null;
            for (int i = 0; i < battlefields.Count; i++)
            {
                Battlefield bf = battlefields[i];
                Vector3 center;
                float radius;
                if (bf == source.BattlefieldLink)
                {
                    GetBfCoordsWithoutSource(bf, source, out center, out radius);
                }
                else
                {
                    center = bf.Center;
                    radius = bf.Radius;
                }
                
                float dist = Vector3.Distance(center, source.Center);

                // Touching counts as inside: unit spheres at 0 and 1.5 give 1.5 <= 2, so they
                // join.
                if (dist <= radius + source.Radius)
                {
                    ret = bf;
                    break;
                }
            }

            if (ret == null)
            {
                // The new battlefield starts with the source's sphere but no members;
                // RegisterSource adds the source afterwards.
                ret = new Battlefield(runtimeGeneratorID.GetUniqueID(), source.Center, source.Radius);
                battlefields.Add(ret);
            }

            return ret;
        }

        private void AddSourceInBattlefield(Source source, Battlefield battlefield)
        {
            battlefield.MemberSources.Add(source);

            RecalculateBattlefield(battlefield);
        }

        private void RemoveSourceFromBattlefield(Source source, Battlefield battlefield)
        {
            battlefield.MemberSources.Remove(source);
            
            // An emptied battlefield is removed instead of recalculated, because
            // RecalculateBattlefield needs at least one member.
            if (battlefield.MemberSources.Count > 0)
            {
                RecalculateBattlefield(battlefield);
                return;
            }
            
            battlefields.Remove(battlefield);
        }

        /// <summary>
        /// Rebuilds the enclosing sphere from the first member outward, then absorbs every other
        /// battlefield it overlaps. Absorbed members are relinked to this battlefield before the
        /// absorbed one is deleted. The loop runs backwards because battlefields shrinks as merges
        /// happen, and each merge grows the sphere that later comparisons use.
        /// </summary>
        private void RecalculateBattlefield(Battlefield battlefield)
        {
            // Precondition: at least one member; both callers guarantee this.
            Source firstSource = battlefield.MemberSources[0];
            battlefield.Center = firstSource.Center;
            battlefield.Radius = firstSource.Radius;

            if (battlefield.MemberSources.Count != 1)
            {
                for (int i = 1; i < battlefield.MemberSources.Count; i++)
                {
                    Source source = battlefield.MemberSources[i];
                    CombineTwoSpheres(battlefield.Center, battlefield.Radius, source.Center, source.Radius, out battlefield.Center, out battlefield.Radius);
                }
            }

            for(int i = battlefields.Count - 1; i >= 0; i--)
            {
                Battlefield searchingBattlefield = battlefields[i];
                if (searchingBattlefield == battlefield) continue;
                float distance = Vector3.Distance(battlefield.Center, searchingBattlefield.Center);
                if (distance > battlefield.Radius + searchingBattlefield.Radius) continue;
                CombineTwoSpheres(battlefield.Center, battlefield.Radius, searchingBattlefield.Center, searchingBattlefield.Radius, out battlefield.Center, out battlefield.Radius);
                battlefield.MemberSources.AddRange(searchingBattlefield.MemberSources);
                for (int j = 0; j < searchingBattlefield.MemberSources.Count; j++)
                {
                    Source source = searchingBattlefield.MemberSources[j];
                    source.BattlefieldLink = battlefield;
                }
                battlefields.Remove(searchingBattlefield);
            }
        }

        private void GetBfCoordsWithoutSource(Battlefield battlefield, Source source, out Vector3 center, out float radius)
        {
            // A source that is the only member gets the battlefield's current sphere rather than
            // an empty result.
            if (battlefield.MemberSources.Count == 1 && battlefield.MemberSources[0] == source)
            {
                center = battlefield.Center;
                radius = battlefield.Radius;
                return;
            }
            
            // The zero centre with radius -1 acts as a marker meaning no other member has been
            // folded in yet.
            center = Vector3.zero;
            radius = -1f;

            if (battlefield.MemberSources.Count != 1)
            {
                for (int i = 0; i < battlefield.MemberSources.Count; i++)
                {
                    Source otherSource = battlefield.MemberSources[i];
                    if (otherSource == source) continue;
                    if (center == Vector3.zero && radius == -1f)
                    {
                        center = otherSource.Center;
                        radius = otherSource.Radius;
                    }
                    else
                    {
                        CombineTwoSpheres(center, radius, otherSource.Center, otherSource.Radius, out center, out radius);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the smallest sphere containing both spheres along the line through their centres.
        /// The extreme point on each side is chosen by projecting both spheres' far points onto
        /// that line. Example: (0,0,0) r1 and (4,0,0) r1 give toCenter (-1,0,0); point1 is (-1,0,0)
        /// and point2 is (5,0,0), so the result is centre (2,0,0) with radius 3. When one sphere
        /// contains the other, the larger one is returned unchanged.
        /// </summary>
        private void CombineTwoSpheres(Vector3 cntr1, float r1, Vector3 cntr2, float r2, out Vector3 newCenter, out float newRadius)
        {
            // Coincident centres would give a zero direction, so the larger radius is kept
            // instead.
            if (Mathf.Approximately(Vector3.Distance(cntr1, cntr2), 0f))
            {
                newCenter = cntr1;
                newRadius = Mathf.Max(r1, r2);
                return;
            }

            Vector3 toCenter = (cntr1 - cntr2).normalized;
 
            Vector3 startPoint1 = cntr1 + toCenter * r1;
            Vector3 startPoint2 = cntr1 - toCenter * r1;
            Vector3 endPoint1 = cntr2 + toCenter * r2;
            Vector3 endPoint2 = cntr2 - toCenter * r2;
 
            float d1 = Vector3.Dot(startPoint1 - cntr2, toCenter);
            float distance = Vector3.Dot(endPoint1 - cntr2, toCenter);
            Vector3 point1 = d1 >= distance ? startPoint1 : endPoint1;
 
            float d2 = Vector3.Dot(startPoint2 - cntr2, toCenter);
            distance = Vector3.Dot(endPoint2 - cntr2, toCenter);
            Vector3 point2 = d2 <= distance ? startPoint2 : endPoint2;

            newCenter = (point1 + point2) / 2f;
            newRadius = Vector3.Distance(newCenter, point1);
        }

        private Battlefield GetBattlefieldByID(int bfID)
        {
            for (int i = 0; i < battlefields.Count; i++)
            {
                Battlefield bf = battlefields[i];
                if (bf.ID == bfID) return bf;
            }

            return null;
        }

        /// <summary>
        /// Linear scan over the short singleTypes array.
        /// </summary>
        private bool IsSingleSourceType(BfSourceType type)
        {
            for (int i = 0; i < singleTypes.Length; i++)
            {
                if (singleTypes[i] != type) continue;
                return true;
            }

            return false;
        }

        private void OnDrawGizmos()
        {
            // Draws green wireframes for sources and translucent red spheres for battlefields, but
            // only when isDebug is set.
            if (!isDebug) return;
            
            for (int i = 0; i < sources.Count; i++)
            {
                Source source = sources[i];
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(source.Center, source.Radius);
            }

            for (int i = 0; i < battlefields.Count; i++)
            {
                Battlefield battlefield = battlefields[i];
                Gizmos.color = new Color(1, 0, 0, 0.5f);
                Gizmos.DrawSphere(battlefield.Center, battlefield.Radius);
            }
        }
    }
}
