/*
 * UI camera contract: position, right direction, far clip plane, viewport-to-world conversion, and
 * a menu camera switch.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.UICamera
{
    public interface IUICameraManager : IBean
    {
        Vector3 GetCameraPosition();
        Vector3 GetCameraRightDirection();
        float GetFarClipPlane();
    
        Vector3 ViewportToWorldPoint(Vector3 pos);
        void SetMenuCameraState(bool state);
    }
}
