// Stand-in of the Unity engine: the image and text assets the UI shows (Sprite, Texture, Texture2D,
// RenderTexture, Font) and TextAnchor. Nothing is drawn: they are named placeholders.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        /// <summary>Frees the texture's memory on the device (nothing is held here).</summary>
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        /// <summary>The sprite's box in its own units: a blank sprite is 1x1 (0.2 deep, as Unity gives).</summary>
        public Bounds bounds { get; } = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0.2f));
    }

    public sealed class Font : Object
    {
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
}
