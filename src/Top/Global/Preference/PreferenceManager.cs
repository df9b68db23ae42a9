using System;
using System.Collections.Generic;
using System.Globalization;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.JSON;
using UnityEngine;

namespace Brarorix.Top.Global.Preference
{
    /// <summary>
    /// Keeps every value in memory, so a save is readable at once, and writes changed values as
    /// JSON to PlayerPrefs under ISerializationKeyBuilder.BuildKey(key) once a second. The list of
    /// written keys is kept under BuildKey(GetSerializationPostfix()). EmergencySave writes
    /// everything at once; it runs on pause, quit and destroy too.
    /// </summary>
    [Singleton]
    public class PreferenceManager : MonoBehaviour, IPreferenceManager, IPostResolved
    {
        private const float FlushInterval = 1f;

        [Inject] private ISerializationKeyBuilder keyBuilder;
        [Inject] private IJSONSerializer jsonSerializer;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly HashSet<string> dirtyKeys = new HashSet<string>();
        private HashSet<string> savedKeys = new HashSet<string>();
        private float nextFlushTime;

        public void PostResolved()
        {
            string indexKey = GetIndexKey();
            if (PlayerPrefs.HasKey(indexKey))
            {
                var keys = jsonSerializer.Deserialize<List<string>>(PlayerPrefs.GetString(indexKey));
                if (keys != null)
                {
                    savedKeys = new HashSet<string>(keys);
                }
            }
        }

        public void SaveValue<T>(string key, T value)
        {
            values[key] = value;
            dirtyKeys.Add(key);
        }

        /// <summary>
        /// A value stored as another type is converted when it can be (a float loaded as an int
        /// is rounded); otherwise defaultValue is returned.
        /// </summary>
        public T LoadValue<T>(string key, T defaultValue)
        {
            if (!values.TryGetValue(key, out object value))
            {
                string storedKey = keyBuilder.BuildKey(key);
                if (!PlayerPrefs.HasKey(storedKey))
                {
                    return defaultValue;
                }

                value = ReadStored<T>(PlayerPrefs.GetString(storedKey));
                values[key] = value;
            }

            return Convert(value, defaultValue);
        }

        public void EmergencySave()
        {
            Flush();
            PlayerPrefs.Save();
        }

        private void Update()
        {
            if (dirtyKeys.Count == 0 || Time.unscaledTime < nextFlushTime)
            {
                return;
            }

            Flush();
            nextFlushTime = Time.unscaledTime + FlushInterval;
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                EmergencySave();
            }
        }

        private void OnApplicationQuit()
        {
            EmergencySave();
        }

        private void OnDestroy()
        {
            if (dirtyKeys.Count > 0)
            {
                EmergencySave();
            }
        }

        private void Flush()
        {
            if (dirtyKeys.Count == 0)
            {
                return;
            }

            bool indexChanged = false;
            foreach (var key in dirtyKeys)
            {
                PlayerPrefs.SetString(keyBuilder.BuildKey(key), jsonSerializer.Serialize(values[key]));
                indexChanged |= savedKeys.Add(key);
            }

            dirtyKeys.Clear();

            if (indexChanged)
            {
                PlayerPrefs.SetString(GetIndexKey(), jsonSerializer.Serialize(new List<string>(savedKeys)));
            }
        }

        private string GetIndexKey()
        {
            return keyBuilder.BuildKey(keyBuilder.GetSerializationPostfix());
        }

        /// <summary>
        /// Values are written with their runtime type, so they read back as that type; a value of
        /// another type that cannot be converted is read as T.
        /// </summary>
        private object ReadStored<T>(string json)
        {
            object value = jsonSerializer.Deserialize(json);
            return value is T || value is IConvertible ? value : jsonSerializer.Deserialize<T>(json);
        }

        private static T Convert<T>(object value, T defaultValue)
        {
            if (value is T typedValue)
            {
                return typedValue;
            }

            if (value == null)
            {
                return defaultValue;
            }

            try
            {
                Type type = typeof(T);
                if (type.IsEnum)
                {
                    return (T) (value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value));
                }

                return (T) System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                return defaultValue;
            }
        }
    }
}
