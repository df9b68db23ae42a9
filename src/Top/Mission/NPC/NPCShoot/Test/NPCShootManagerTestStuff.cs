/*
 * Test double for the hit receiver manager. It counts hits per configured target, reports every
 * target as not lively, and answers ID membership from the inspector target list.
 */
using System;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;

namespace Brarorix.Top.Mission.NPC.NPCShoot.Test
{
    public class NPCShootManagerTestStuff : MonoBehaviour, IHitReceiverManager
    {
        public RangeWeaponInfo[] Weapons;
        public TestHittable[] Targets;

        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            // Targets are looked up by the ownerID argument; an unknown ID gives -1 and the hit is
            // dropped.
            int index = GetIndexByID(ownerID);
            if (index > -1)
            {
                Targets[index].hitCount++;
            }
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return false;
        }

        int GetIndexByID(int id)
        {
            for (int i = 0; i < Targets.Length; i++)
            {
                if (Targets[i].id == id)
                {
                    return i;
                }
            }

            return -1;
        }

        public bool IsContainsID(int id)
        {
            foreach (var target in Targets)
            {
                if (target.id == id)
                {
                    return true;
                }
            }

            return false;
        }
    }

    [Serializable]
    public class TestHittable
    {
        public Hittable hittable;
        /// <summary>
        /// The field is not serialized, so counts start at zero on load instead of being saved in
        /// the scene.
        /// </summary>
        [NonSerialized] public int hitCount;
        /// <summary>
        /// The ID is read from the hittable's IWithID component on each access.
        /// </summary>
        public int id => hittable.GetComponent<IWithID>().ID;
    }
}
