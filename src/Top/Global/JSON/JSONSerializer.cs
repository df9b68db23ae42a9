/*
 * Serializes and parses JSON with FullSerializer, exposed as the IJSONSerializer singleton. Each
 * call builds its own fsSerializer, so no state is shared between calls.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.JSON
{
    [Singleton]
    public class JSONSerializer : MonoBehaviour, IJSONSerializer
    {
        public string Serialize(object obj)
        {
            FullSerializer.fsData data;
            FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
            serializer.TrySerialize(obj, out data);
            return data.ToString();
        }

        public object Deserialize(string str)
        {
            // Uses object as the target type, so the JSON decides what comes back.
            return Deserialize<object>(str);
        }

        public T Deserialize<T>(string str)
        {
            // The string is parsed to an fsData tree first, and then mapped onto T.
            FullSerializer.fsData jsonData = FullSerializer.fsJsonParser.Parse(str);
            FullSerializer.fsSerializer serializer = new FullSerializer.fsSerializer();
            // The result starts at default(T), so a failed mapping returns 0, null or similar
            // rather than throwing here.
            T result = default(T);
            serializer.TryDeserialize(jsonData, ref result);
            return result;
        }
    }
}
