using UnityEngine;

namespace Brarorix.Top.Common.SectorManager.Test
{
    /// <summary>
    /// Scene helper of the sector tests: check points handed out in order, and one point outside
    /// the sector net.
    /// </summary>
    public class SectorManagerTestHelper : MonoBehaviour
    {
        [SerializeField] private Vector3[] checkPoints;
        [SerializeField] private Vector3 outPoint;

        private int nextCheckPoint;

        /// <summary>
        /// Starts again from the first point after the last one.
        /// </summary>
        public Vector3 GetNextCheckPoint()
        {
            Vector3 point = checkPoints[nextCheckPoint];
            nextCheckPoint = (nextCheckPoint + 1) % checkPoints.Length;
            return point;
        }

        public Vector3 GetOutPoint()
        {
            return outPoint;
        }
    }
}
