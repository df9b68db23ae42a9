using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.WaterManager
{
    /// <summary>
    /// The camera's underwater look: an overlay in front of the camera, shown only while the camera
    /// is under water. It starts hidden, as the water manager starts with the effect off.
    /// </summary>
    [Singleton]
    public class UnderwaterVisualEffect : MonoBehaviour, IUnderwaterVisualEffect, IPostResolved
    {
        [SerializeField] private GameObject overlay;

        public void PostResolved()
        {
            overlay.SetActive(false);
        }

        public void ToggleUnderwaterEffect(bool status)
        {
            overlay.SetActive(status);
        }
    }
}
