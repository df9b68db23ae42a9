/*
 * Finds melee targets among NPCs and pedestrians, which come from two managers keyed by integer
 * ID. A single dictionary is handed by reference to each manager to fill and is then scanned, so
 * results are built from whatever it holds after each fill. Range checks use the straight-line
 * distance from the given position to each target's transform.
 */
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pedestrian;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Get all possible targets for melee
    /// </summary>
    [Singleton]
    public class MeleeTargetManager : MonoBehaviour, IMeleeTargetManager
    {
        [Inject] private INPCManager npcManager;
        [Inject] private IPedestrianManager pedestrianManager;

        /// <summary>
        /// Shared buffer reused by every query; between calls it holds whatever the last fill left
        /// in it.
        /// </summary>
        private Dictionary<int, INPCPresenter> targets = new Dictionary<int, INPCPresenter>();
        
        public void GetTargetsInRange(Vector3 position, float distance, ref List<MeleeTargetnfo> result)
        {
            // The buffer is scanned after the NPC fill and again after the pedestrian fill, and
            // each scan adds to the result.
            result.Clear();

            npcManager.GetPresentersForFight(ref targets);
            CheckForResult(position, distance, ref result);
            pedestrianManager.GetPresenters(ref targets);
            CheckForResult(position, distance, ref result);
        }

        public float GetDistanceToTarget(int targetId, Vector3 position)
        {
            targets.Clear();
            if (npcManager.IsContainsID(targetId))
            {
                npcManager.GetPresentersForFight(ref targets);
            }
            else if (pedestrianManager.IsContainsID(targetId))
            {
                pedestrianManager.GetPresenters(ref targets);
            }

            // Returns positive infinity when the ID is in neither manager or its presenter or
            // transform is null, so any range comparison treats the target as out of reach.
            if (targets.Count > 0 && targets.ContainsKey(targetId) && targets[targetId] != null && targets[targetId].GetTransform() != null)
            {
                return Vector3.Distance(targets[targetId].GetTransform().position, position);
            }
            
            return float.PositiveInfinity;
        }
        
        public Transform GetTargetTransform(int id)
        {
            Transform targetTransform = null;
            // Both managers are checked; if both hold the ID, the pedestrian transform wins
            // because it is read last, and null is returned when neither holds it.
            if (npcManager.IsContainsID(id))
            {
                targetTransform = npcManager.GetTargetTransform(id);
            }

            if (pedestrianManager.IsContainsID(id))
            {
                targetTransform = pedestrianManager.GetTargetTransform(id);
            }

            return targetTransform;
        }
        
        private void CheckForResult(Vector3 position, float distance, ref List<MeleeTargetnfo> result)
        {
            for (var i = 0; i < targets.Count; i++)
            {
                var target = targets.ElementAt(i);
                // The boundary is inclusive: with distance 2, a target exactly 2 units away is
                // added.
                if (Vector3.Distance(target.Value.GetTransform().position, position) <= distance)
                {
                    result.Add(new MeleeTargetnfo {id = target.Key});
                }
            }
        }
    }
}
