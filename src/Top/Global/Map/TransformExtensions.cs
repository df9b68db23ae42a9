using UnityEngine;

namespace Brarorix.Top.Global.Map
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys every child of the transform (at the end of the frame, like Object.Destroy).
        /// </summary>
        public static void DestroyChildrens(this Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }
    }
}
