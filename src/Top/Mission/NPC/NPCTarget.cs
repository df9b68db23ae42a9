/*
 * A snapshot of a target: id, transform, shoot offset, fraction and state, plus a mutable
 * FoundTime. Equality and hashing use only the readonly fields.
 */
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public struct NPCTarget
	{
		public readonly int ID;
		public readonly Transform Transform;
		public readonly Vector3 ShootOffset;		
		public readonly FractionType Fraction;
		public readonly NPCTargetState TargetState;
		
		/// <summary>
		/// Set to -1 by the constructor, but a default struct starts at 0. It is left out of Equals
		/// and GetHashCode, so targets that differ only in found time compare equal.
		/// </summary>
		public float FoundTime;

		public NPCTarget(int id, Transform transform, Vector3 shootOffset, FractionType fraction,
			NPCTargetState targetState)
		{
			ID = id;
			Transform = transform;
			ShootOffset = shootOffset;
			Fraction = fraction;
			TargetState = targetState;		
			FoundTime = -1f;
		}

		public bool Equals(NPCTarget other)
		{
			// The static Equals call compares transforms through object equality, so two null
			// transforms match.
			return ID == other.ID && Equals(Transform, other.Transform) && ShootOffset.Equals(other.ShootOffset) && Fraction == other.Fraction && TargetState == other.TargetState;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
			{
				return false;
			}
			
			return obj is NPCTarget && Equals((NPCTarget)obj);
		}

		public override int GetHashCode()
		{
			// Unchecked lets the multiply-by-397 steps wrap on overflow instead of throwing. A
			// null transform adds 0.
			unchecked
			{
				var hashCode = ID;
				hashCode = (hashCode * 397) ^ (Transform != null ? Transform.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ ShootOffset.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)Fraction;
				hashCode = (hashCode * 397) ^ (int)TargetState;
				return hashCode;
			}
		}
	}
}
