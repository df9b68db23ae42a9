/*
 * Shows one signal state by switching between a red and a green light object, turning one on and
 * the other off.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.StreetSignals
{
    public class StreetSignalLights : MonoBehaviour
    {
        public enum Status
        {
            GREEN,
            RED
        }
        
        [SerializeField] private GameObject redLight;
        [SerializeField] private GameObject greenLight;

        /// <summary>
        /// Any value other than RED or GREEN leaves both lights unchanged.
        /// </summary>
        public void SetStatus(Status status)
        {
            switch (status)
            {
                case Status.RED:
                    redLight?.SetActive(true);
                    greenLight?.SetActive(false);
                    break;
                case Status.GREEN:
                    redLight?.SetActive(false);
                    greenLight?.SetActive(true);
                    break;
            }
        }
    }
}
