/*
 * Mutable per-NPC state of one weapon: hand offsets, ammo, timers and flags, where -1 start times
 * mean not started; NPCController reads and writes the timers.
 */
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class NPCWeaponConfig
	{
		public IWeapon Weapon;
		public Vector3 PositionOffset;
		public Quaternion RotationOffset;
		public int ExistingAmmo;
		public int CartridgeAmmo;
		public float LastShootTime;
		public float RechargeStartTime = -1f;
		public bool RechargeInProgress;
		public float ShootSpeed;
		public float ReloadSpeed;
		public float ChangeWeaponStartTime = -1f;
		public bool ChangeWeaponInProgress;
	}
}
