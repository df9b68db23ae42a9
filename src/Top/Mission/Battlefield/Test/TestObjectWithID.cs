/*
 * A test component whose IWithID ID is always 0.
 */
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.Battlefield.Test
{
    public class TestObjectWithID : MonoBehaviour, IWithID
    {
        public int ID => 0;
    }
}
