/*
 * Exposes a location scene's Light components as ILight entries set up in the inspector, so the
 * light manager can add them to its local list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Global.Light
{
    public class LocationLightsHelper : MonoBehaviour
    {
        [SerializeField]
        private LocationLight[] lights;

        [Serializable]
        private class LocationLight : ILight
        {
            [SerializeField]
            private UnityEngine.Light lightInstance;

            public void ToggleLight(bool status)
            {
                lightInstance.gameObject.SetActive(status);
            }

            public LightType GetLightType()
            {
                return LightType.Location;
            }
        }

        public void GetLights(ref List<ILight> listToFill)
        {
            // Appends to the caller's list without clearing it first.
            listToFill.AddRange(lights);
        }
    }
}
