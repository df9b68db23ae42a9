// Stand-in of FullSerializer (a JSON serializer), handing the work on to Newtonsoft.Json. Like the
// game expects of it, a value whose runtime type differs from the type it is stored as keeps its
// runtime type: {"$type": name, "$content": value}, so a boxed int serialized as object comes back
// as a boxed int. Members written: public fields, [SerializeField] fields and auto-properties with a
// public getter; [NonSerialized] fields are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
    /// <summary>The outcome of a serializer call.</summary>
    public struct fsResult
    {
        public bool Succeeded { get; private set; }
        public string FormattedMessages { get; private set; }

        public static fsResult Success => new fsResult { Succeeded = true, FormattedMessages = "" };

        public static fsResult Fail(string message)
        {
            return new fsResult { Succeeded = false, FormattedMessages = message };
        }
    }

    /// <summary>A JSON value.</summary>
    public sealed class fsData
    {
        internal readonly JToken Token;

        internal fsData(JToken token)
        {
            Token = token ?? JValue.CreateNull();
        }

        /// <summary>The value as compact JSON text.</summary>
        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }
    }

    public static class fsJsonParser
    {
        /// <summary>Parses JSON text; throws ArgumentException when the text is not JSON.</summary>
        public static fsData Parse(string input)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(input ?? "")))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    var token = JToken.ReadFrom(reader);
                    if (reader.Read())
                    {
                        throw new JsonReaderException("Text after the end of the JSON value");
                    }

                    return new fsData(token);
                }
            }
            catch (JsonReaderException e)
            {
                throw new ArgumentException("Not JSON: " + e.Message, nameof(input), e);
            }
        }
    }

    public class fsSerializer
    {
        private const string TypeKey = "$type";
        private const string ContentKey = "$content";

        // Shared by every serializer: it holds no state but its cache of type contracts.
        private static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new MemberResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double
        });

        /// <summary>Serializes instance as stored in a T; a different runtime type is recorded.</summary>
        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            data = new fsData(null);
            if (instance == null)
            {
                return fsResult.Success;
            }

            try
            {
                var runtimeType = instance.GetType();
                var token = JToken.FromObject(instance, json);
                if (runtimeType != typeof(T))
                {
                    token = new JObject
                    {
                        { TypeKey, runtimeType.FullName + ", " + runtimeType.Assembly.GetName().Name },
                        { ContentKey, token }
                    };
                }

                data = new fsData(token);
                return fsResult.Success;
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidOperationException)
            {
                return fsResult.Fail(e.Message);
            }
        }

        /// <summary>Reads data into instance, using a recorded runtime type that a T can hold; on
        /// failure instance is left as it was.</summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            var token = data.Token;
            var type = typeof(T);
            if (token is JObject wrapper && wrapper.Count == 2 && wrapper[TypeKey] is JValue typeName
                && wrapper.ContainsKey(ContentKey))
            {
                var recorded = FindType((string)typeName);
                if (recorded != null && type.IsAssignableFrom(recorded))
                {
                    type = recorded;
                }

                token = wrapper[ContentKey];
            }

            try
            {
                instance = (T)token.ToObject(type, json);
                return fsResult.Success;
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException
                                      || e is FormatException || e is OverflowException)
            {
                return fsResult.Fail(e.Message);
            }
        }

        private static Type FindType(string name)
        {
            var type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }

            var comma = name.LastIndexOf(", ", StringComparison.Ordinal);
            var fullName = comma < 0 ? name : name.Substring(0, comma);
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(fullName, false))
                .FirstOrDefault(found => found != null);
        }

        /// <summary>Picks the members written, like FullSerializer: public or [SerializeField]
        /// fields, and auto-properties with a public getter.</summary>
        private class MemberResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(flags))
                    {
                        if (field.IsDefined(typeof(CompilerGeneratedAttribute)) || field.IsNotSerialized)
                        {
                            continue;
                        }

                        if (field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField)))
                        {
                            members.Add(field);
                        }
                    }

                    foreach (var property in type.GetProperties(flags))
                    {
                        var getter = property.GetGetMethod(true);
                        if (getter != null && getter.IsPublic && property.GetSetMethod(true) != null
                            && property.GetIndexParameters().Length == 0
                            && getter.IsDefined(typeof(CompilerGeneratedAttribute)))
                        {
                            members.Add(property);
                        }
                    }
                }

                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = !(member is FieldInfo field && field.IsInitOnly);
                return property;
            }
        }
    }
}
