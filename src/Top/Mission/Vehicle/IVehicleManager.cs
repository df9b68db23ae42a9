using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.RuntimeID;
using System.Collections.Generic;

namespace Brarorix.Top.Mission.Vehicle
{
    /// <summary>
    ///   <para>Provide access to children of IVehicleManager</para>
    /// </summary>
	public interface IVehicleManager : 
		ICheckID, 
		ICheckDistance, 
		IBean
    {
		/// <summary>
		///   <para>Provides access to remove the instance by id</para>
		/// </summary>
		VehicleStatus RemoveVehicleControl(int id);
        /// <summary>
        ///   <para>Provides access to adding an external vehicle to manage it</para>
        /// </summary>
        void AddVehicleControl(VehicleStatus vehStatus);
        /// <summary>
        ///   <para>Provides management of the layering the instance by id</para>
        /// </summary>
        void SetCarRemovableInactiveSector(int id, bool removableInactiveSector);
        /// <summary>
        ///   <para>Provides taking npc ids from the instance with id</para>
        /// </summary>
        bool GetNPCInVehicle(int id, out List<int> ids);
        /// <summary>
        ///   <para>Provides access to the position of the instance by id</para>
        /// </summary>
        bool GetVehiclePosition(int id, out Vector3 pos);
        /// <summary>
        /// Lets a manager forbid the player from entering a vehicle, for example one that is
        /// occupied or out of reach.
        /// </summary>
        bool IsPlayerCanGetInVehicle(int id);
    }
}
