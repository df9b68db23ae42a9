/*
 * Draws a half-transparent red gizmo box at the object's position, sized by its local scale rather
 * than its world scale.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Map
{
    public class MapDebugCube : MonoBehaviour
    {
        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawCube(transform.position, transform.localScale);
        }
    }
}
