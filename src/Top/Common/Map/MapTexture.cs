/*
 * Serializable record that pairs a texture with the center position and size set for it in the
 * inspector.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Map
{
    [System.Serializable]
    public class MapTexture
    {
        public Texture2D Texture;
        public Vector3 CenterPosition;
        public Vector2 Size;
    }
}
