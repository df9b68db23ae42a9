/*
 * Collision enter and exit events that carry a Unity Collision; passing these structs as
 * IInteractEvent boxes them.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor
{
    public struct EnterInCollisionInteractEvent : IInteractEvent
    {
        public Collision Collision;
    }
    
    public struct ExitFromCollisionInteractEvent : IInteractEvent
    {
        public Collision Collision;
    }
}
