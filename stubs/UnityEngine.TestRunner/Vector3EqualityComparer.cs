// Stand-in of Unity's test framework: UnityEngine.TestTools.Utils.Vector3EqualityComparer, which
// takes two vectors as equal when each pair of components differs by at most the allowed error,
// relative to the larger component when that is above 1.
using System;
using System.Collections.Generic;

namespace UnityEngine.TestTools.Utils
{
    public class Vector3EqualityComparer : IEqualityComparer<Vector3>
    {
        private const float DefaultError = 0.0001f;
        private readonly float allowedError;

        public Vector3EqualityComparer() : this(DefaultError) { }
        public Vector3EqualityComparer(float allowedError) { this.allowedError = allowedError; }

        public static Vector3EqualityComparer Instance { get; } = new Vector3EqualityComparer();

        public bool Equals(Vector3 expected, Vector3 actual)
        {
            return AreFloatsEqual(expected.x, actual.x) && AreFloatsEqual(expected.y, actual.y) && AreFloatsEqual(expected.z, actual.z);
        }

        public int GetHashCode(Vector3 vec3) { return 0; }

        private bool AreFloatsEqual(float expected, float actual)
        {
            return Math.Abs(actual - expected) <= allowedError * Math.Max(Math.Max(Math.Abs(actual), Math.Abs(expected)), 1f);
        }
    }
}
