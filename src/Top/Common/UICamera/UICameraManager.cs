/*
 * Singleton wrapper around the inspector-assigned UI camera that gives other code its position,
 * right vector, far plane and viewport mapping, and turns it on or off. PostResolved caches the
 * camera transform after injection.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.UICamera
{
    [Singleton]
    public class UICameraManager : MonoBehaviour, IUICameraManager, IBean, IPostResolved
    {
        [SerializeField]
        private UnityEngine.Camera uiCamera;
        
        private Transform cameraTransform;

        /// <summary>
        /// Must run before GetCameraPosition or GetCameraRightDirection, which read the cached
        /// transform; the other methods go to uiCamera directly.
        /// </summary>
        public void PostResolved()
        {
            cameraTransform = uiCamera.transform;
        }

        public Vector3 GetCameraPosition()
        {
            return cameraTransform.position;
        }

        public Vector3 GetCameraRightDirection()
        {
            return cameraTransform.right;
        }

        public float GetFarClipPlane()
        {
            return uiCamera.farClipPlane;
        }

        public Vector3 ViewportToWorldPoint(Vector3 pos)
        {
            return uiCamera.ViewportToWorldPoint(pos);
        }

        public void SetMenuCameraState(bool state)
        {
            // Activates or deactivates the camera's whole GameObject, not just the Camera
            // component.
            uiCamera.gameObject.SetActive(state);
        }
    }
}
