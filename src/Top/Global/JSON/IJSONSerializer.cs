/*
 * JSON contract that turns objects into strings and strings back into objects, either untyped or
 * generic.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.JSON
{
    public interface IJSONSerializer : IBean
    {
        string Serialize(object obj);
        object Deserialize(string str);
        T Deserialize<T>(string str);
    }
}
