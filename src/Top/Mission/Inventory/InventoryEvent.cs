/*
 * Declares an empty inventory event base and three empty subclasses, so listeners learn only which
 * kind of change happened.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Inventory
{
	public class InventoryEvent : BaseEvent
	{
		public InventoryEvent()
		{
			
		}
	}
	
	public class ChangeCurrentWeaponEvent : InventoryEvent
	{
		public ChangeCurrentWeaponEvent()
		{
			
		}
	}
	
	public class ChangeAmmoCountEvent : InventoryEvent
	{
		public ChangeAmmoCountEvent()
		{
		}
	}
	
	public class ChangeClothEvent : InventoryEvent
	{
		public ChangeClothEvent()
		{

		}
	}
}
