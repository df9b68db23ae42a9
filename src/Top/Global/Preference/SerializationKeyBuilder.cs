/*
 * A singleton component that builds stored preference names by putting Prefix in front of the
 * given key, for example Prefix "A" and key "x" give "Ax". BuildKey does not append Postfix;
 * GetSerializationPostfix returns it on its own.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.Preference
{
    [Singleton]
    public class SerializationKeyBuilder : MonoBehaviour, ISerializationKeyBuilder
    {
        public string Postfix = string.Empty;
        public string Prefix = string.Empty;

        public string GetSerializationPostfix()
        {
            return Postfix;
        }

        public string BuildKey(string incKey)
        {
            return Prefix + incKey;
        }
    }
}
