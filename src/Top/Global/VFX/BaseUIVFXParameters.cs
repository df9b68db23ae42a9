/*
 * Describes an effect anchored to a UI element. The instance identifier is the target
 * RectTransform's instance ID, and each viewport position is turned into a world point through the
 * UI camera manager, at half the far clip plane.
 */
using Brarorix.Top.Common.UICamera;
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class BaseUIVFXParameters : VFXParameters {
        private RectTransform targetRect;
        private Vector3 worldPosition;
        private Vector3 viewPosition;
        private IUICameraManager uiCameraManger;
        private float halfFar;

        public Vector3 ViewPosition {
            get => viewPosition;
            set {
                // Any incoming depth is replaced, so only x and y of the viewport point matter.
                value.z = halfFar;
                viewPosition = value;
                worldPosition = uiCameraManger.ViewportToWorldPoint(viewPosition);
            }
        }

        public Vector3 WorldPosition => worldPosition;

        public RectTransform TargetRect => targetRect;

        public BaseUIVFXParameters(string type, RectTransform targetRect, Vector3 viewPosition, IUICameraManager uiCam) : base(type, targetRect.GetInstanceID()) {
            this.targetRect = targetRect;
            uiCameraManger = uiCam;
            halfFar = uiCameraManger.GetFarClipPlane() / 2f;
            // Set through the property only after halfFar and the camera manager exist, because
            // the setter needs both.
            ViewPosition = viewPosition;
        }
    }
}
