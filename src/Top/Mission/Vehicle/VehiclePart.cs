/*
 * Base for a vehicle part that wraps one root object, which can be shown, hidden and queried.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    [Serializable]
    public class VehiclePart
    {
        [SerializeField]
        internal GameObject root;
        
        public void SetActivePart(bool value)
        {
            root.SetActive(value);
        }

        public bool IsActivePart()
        {
            return root.activeInHierarchy;
        }
    }
}
