// Stand-in for the Unity engine's JsonUtility, handing on to Newtonsoft.Json with the engine's
// field rules: public fields and [SerializeField] private fields, nested [Serializable] types
// (never null when read), arrays and lists; no properties, no dictionaries; unknown names
// ignored; null strings and arrays written as empty ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            TypeNameHandling = TypeNameHandling.None
        };

        private static readonly JsonSerializerSettings s_ReadSettings = new JsonSerializerSettings
        {
            ContractResolver = s_Settings.ContractResolver,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            DateParseHandling = DateParseHandling.None,
            TypeNameHandling = TypeNameHandling.None
        };

        // A serialized asset's data file (see Resources): its fields as JSON, where a reference to
        // an engine object is that object's name and reads as a blank asset of that name.
        private static readonly JsonSerializerSettings s_AssetSettings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(true),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new AssetNameConverter() }
        };

        internal static void FromAssetJson(string json, object asset)
        {
            JsonConvert.PopulateObject(json, asset, s_AssetSettings);
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                // Newtonsoft also reads a top-level JSON array or plain value for a matching type
                // here, while Unity's FromJson accepts only a JSON object at the top level.
                return JsonConvert.DeserializeObject(json, type, s_ReadSettings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private sealed class EngineContractResolver : DefaultContractResolver
        {
            // How deep the engine goes into nested [Serializable] classes.
            private const int MaxClassDepth = 10;
            private readonly bool m_AssetReferences;

            public EngineContractResolver(bool assetReferences = false)
            {
                m_AssetReferences = assetReferences;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo field in EngineSerialization.SerializedFields(objectType))
                {
                    // Outside asset files, fields of engine object type, and arrays or lists of
                    // them, are left out of the JSON here, whereas Unity's ToJson writes such a
                    // reference as its instance ID.
                    if (m_AssetReferences || !typeof(Object).IsAssignableFrom(field.FieldType) && !IsObjectCollection(field.FieldType))
                    {
                        members.Add(field);
                    }
                }
                return members;
            }

            private static bool IsObjectCollection(Type type)
            {
                Type element = type.IsArray ? type.GetElementType() : (EngineSerialization.IsList(type) ? type.GetGenericArguments()[0] : null);
                return element != null && typeof(Object).IsAssignableFrom(element);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => EngineSerialization.NewInstance(objectType);
                }
                contract.OnDeserializedCallbacks.Add((target, context) => NewForNullClasses(target, 0));
                return contract;
            }

            // The engine has no null for a field of a [Serializable] class: one that the JSON
            // leaves out or gives as null reads as a new instance (to the engine's depth limit).
            private static void NewForNullClasses(object target, int depth)
            {
                foreach (FieldInfo field in EngineSerialization.SerializedFields(target.GetType()))
                {
                    Type type = field.FieldType;
                    if (depth < MaxClassDepth && !type.IsValueType && !typeof(Object).IsAssignableFrom(type)
                        && EngineSerialization.IsSerializableClass(type) && field.GetValue(target) == null)
                    {
                        object instance = EngineSerialization.NewInstance(type);
                        field.SetValue(target, instance);
                        NewForNullClasses(instance, depth + 1);
                    }
                }
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new EmptyForNullProvider(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }
        }

        private sealed class AssetNameConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string name = reader.Value as string;
                return name == null ? null : Placeholders.BlankAsset(objectType, name);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class EmptyForNullProvider : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            public EmptyForNullProvider(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public object GetValue(object target)
            {
                object value = m_Inner.GetValue(target);
                return value ?? EngineSerialization.EmptyValue(m_Type);
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }
        }
    }
}
