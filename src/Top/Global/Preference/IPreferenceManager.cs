/*
 * Preference contract: generic save and load by string key, where loading returns a given default,
 * plus a key builder that builds keys from an input key and exposes a postfix.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.Preference
{
    public interface IPreferenceManager : IBean
    {
        void SaveValue<T>(string key, T value);
        T LoadValue<T>(string key, T defaultValue);
        void EmergencySave();
    }

    public interface ISerializationKeyBuilder : IBean
    {
        string GetSerializationPostfix();
        string BuildKey(string incKey);
    }
}
