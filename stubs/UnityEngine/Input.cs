// Stand-in of the Unity engine's Input. There is no device here: no touch, no key is ever down.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, Alpha1 = 49, Alpha2 = 50, UpArrow = 273, DownArrow = 274 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static int touchCount => 0;
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
    }
}
