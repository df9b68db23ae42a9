// Stand-in of the Unity engine: ScriptableObject, MissingComponentException and
// the other small types the object model needs.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)ObjectCopier.NewInstance(type);
            ObjectCopier.InitSerializedFields(so);
            EngineStandIn.SendMessage(so, "Awake");
            EngineStandIn.SendMessage(so, "OnEnable");
            return so;
        }
    }

    /// <summary>
    /// Derives from Exception in this stub, unlike Unity, whose UnityException derives from
    /// SystemException, so a catch of SystemException does not catch it here.
    /// </summary>
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException() { }
        public MissingComponentException(string message) : base(message) { }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException() { }
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
