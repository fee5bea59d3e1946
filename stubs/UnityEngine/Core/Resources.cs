// Stand-in for the Unity engine (UnityEngine): Resources reads the game's own data files under the
// Resources folder beside the program (JSON into an asset's serialized fields, text into a
// TextAsset) and the objects the host or a test registered (prefabs). Missing art is a blank
// placeholder. JsonUtility reads JSON with Unity's serialization rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        /// <summary>The folder that holds the game's Resources files.</summary>
        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Register(string path, Object asset)
        {
            s_Registered[path] = asset;
        }

        internal static void Reset()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object found;
            if (s_Registered.TryGetValue(path, out found) && found && type.IsInstanceOfType(found))
            {
                return found;
            }
            string key = type.FullName + ":" + path;
            if (s_Loaded.TryGetValue(key, out found) && found)
            {
                return found;
            }
            found = LoadFile(path, type);
            if (found != null)
            {
                s_Loaded[key] = found;
            }
            return found;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> pair in s_Registered)
            {
                if ((pair.Key == path || pair.Key.StartsWith(prefix)) && pair.Value is T)
                {
                    list.Add((T)pair.Value);
                }
            }
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string relative = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                    relative = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    T asset = Load<T>(relative);
                    if (asset != null && !list.Contains(asset))
                    {
                        list.Add(asset);
                    }
                }
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here, and the operation is returned already complete, whereas
            // Unity frees unreferenced assets in the background.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        private static Object LoadFile(string path, Type type)
        {
            string jsonFile = Path.Combine(Folder, path + ".json");
            string textFile = null;
            foreach (string ext in new[] { ".txt", ".srt", ".bytes", ".xml", ".json" })
            {
                if (File.Exists(Path.Combine(Folder, path + ext)))
                {
                    textFile = Path.Combine(Folder, path + ext);
                    break;
                }
            }
            if (type == typeof(TextAsset) && textFile != null)
            {
                return new TextAsset(File.ReadAllText(textFile)) { name = Path.GetFileName(path) };
            }
            if (File.Exists(jsonFile) && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
                Cloner.InitSerializedDefaults(asset);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(jsonFile), asset);
                EngineLoop.CallMessage(asset, "Awake");
                EngineLoop.CallMessage(asset, "OnEnable");
                return asset;
            }
            if (IsArt(type))
            {
                // A missing art asset gives a blank object of the requested type here, whereas
                // Unity's Resources.Load gives null when nothing exists at the path.
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = Path.GetFileName(path);
                return blank;
            }
            return null;
        }

        private static bool IsArt(Type type)
        {
            foreach (string art in new[] { "Sprite", "Texture", "Texture2D", "Material", "AudioClip", "RuntimeAnimatorController", "AnimatorOverrideController" })
            {
                if (type.Name == art && type.Namespace == "UnityEngine")
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new ObjectReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T FromJson<T>(string json)
        {
            // Engine object types are not refused here, whereas Unity's FromJson throws for types
            // derived from UnityEngine.Object.
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }
    }

    /// <summary>Unity's rule: public fields and [SerializeField] fields, no properties.</summary>
    internal class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (FieldInfo field in Cloner.SerializedFields(objectType))
            {
                members.Add(field);
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }

    /// <summary>An engine object in data is named by its Resources path.</summary>
    internal class ObjectReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.String)
            {
                return Resources.Load((string)token, objectType);
            }
            if (token.Type == JTokenType.Object && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            {
                ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(objectType, true);
                JsonUtility.FromJsonOverwrite(token.ToString(), asset);
                return asset;
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Only the object's name is written here, whereas Unity's ToJson writes an object
            // reference as its instance ID.
            writer.WriteValue(value != null ? ((Object)value).name : null);
        }
    }
}
