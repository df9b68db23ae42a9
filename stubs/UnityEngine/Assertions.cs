// Stand-in of the Unity engine's UnityEngine.Assertions and of the Unity.Collections namespace;
// files only import them.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }
}
