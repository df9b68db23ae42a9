/*
 * Component that exposes an inspector-set integer as its IWithID runtime identifier.
 */
using UnityEngine;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.NPC.NPCShoot.Test
{
    public class TestID : MonoBehaviour, IWithID
    {
        public int id;
        public int ID => id;
    }
}
