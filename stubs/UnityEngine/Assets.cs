// Stands in for the Unity engine: assets and storage (Resources, TextAsset, Sprite, textures, Material, AudioClip, Mesh,
// PlayerPrefs, Application).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (prefabs.TryGetValue(path, out GameObject prefab))
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            string key = type.FullName + "|" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            string file = Path.Combine(EngineHost.ProjectPath, "Assets", "Resources", path);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object result = null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in new[] { ".csv", ".txt", ".json" })
                    if (File.Exists(file + ext)) { result = new TextAsset { name = name, text = File.ReadAllText(file + ext) }; break; }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (File.Exists(file + ".json"))
                {
                    var so = (ScriptableObject)Activator.CreateInstance(type, true);
                    so.name = name;
                    loaded[key] = so;
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                        Json.Fill(so, doc.RootElement);
                    Engine.Call(so, "Awake", null, false);
                    Engine.Call(so, "OnEnable", null, false);
                    result = so;
                }
            }
            else if (type == typeof(Sprite)) result = new Sprite { name = name, texture = new Texture2D(2, 2) { name = name } };
            else if (type == typeof(Texture2D) || type == typeof(Texture)) result = new Texture2D(2, 2) { name = name };
            else if (type == typeof(Material)) result = new Material { name = name };
            else if (type == typeof(AudioClip)) result = new AudioClip { name = name };
            if (result != null) loaded[key] = result;
            return result;
        }

        /// <summary>
        /// Nothing is unloaded and the cache keeps every asset, while Unity's call frees the assets
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    // JsonUtility form: public and [SerializeField] fields by name; a UnityEngine.Object field holds a resource path.
    internal static class Json
    {
        internal static void Fill(object target, JsonElement e)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.FieldType == typeof(DateTime)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Value(f.FieldType, v));
                }
        }

        static object Value(Type type, JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type))
                return e.ValueKind == JsonValueKind.String && e.GetString() != "" ? Resources.Load(e.GetString(), type) : null;
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Value(et, item), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Value(type.GetGenericArguments()[0], item));
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            Fill(obj, e);
            return obj;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector4[] tangents = new Vector4[0];
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public Texture mainTexture;
        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Texture : Object
    {
        public FilterMode filterMode;
        internal int width, height;
    }

    public class RenderTexture : Texture
    {
        public bool useMipMap;
        public int antiAliasing = 1;
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Depth and format are ignored here, whereas Unity creates the render texture with them.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        // Its pixels (RGBA) are blank: nothing is drawn, so nothing ever writes one.
        internal Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        // Reads the active render target, which nothing draws into: the rectangle stays blank.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { } // uploads to the graphics device, which there is none of

        /// <summary>
        /// Writes a fully transparent image of the texture's size, since no pixels are kept, where
        /// Unity encodes the texture's own pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            var row = new byte[width * 4];
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++) { z.WriteByte(0); z.Write(row); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Takes the PNG's size; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            // Only data with a PNG header is accepted, where Unity's LoadImage also decodes JPG
            // data.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71) return false;
            width = BE(data, 16); height = BE(data, 20);
            return true;
        }

        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int BE(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            BE(tail, 0, ~crc);
            s.Write(tail);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class Sprite : Object
    {
        internal Texture2D texture;
        internal Rect rect;
        /// <summary>
        /// The pivot is ignored here, while Unity's sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { name = texture.name, texture = texture, rect = rect };
    }

    // Kept in PlayerPrefs.json in the persistent data folder, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, string>();
                return prefs;
            }
        }
        internal static void Reload() => prefs = null;

        /// <summary>
        /// Unity, unlike this stub, writes to disk only on Save or when the application quits.
        /// </summary>
        static void Put(string key, string value) { Prefs[key] = value; Save(); }
        static string Get(string key, char kind) => Prefs.TryGetValue(key, out string v) && v[0] == kind ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Put(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, "s:" + value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Prefs));
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        /// <summary>
        /// Linux and any other system report WindowsPlayer here, while Unity reports the player's
        /// actual platform.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.WindowsPlayer;
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        /// <summary>
        /// Only a flag for the host is set, where Unity's Quit ends the player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;

        public static SystemLanguage systemLanguage => CultureInfo.CurrentCulture.TwoLetterISOLanguageName switch
        {
            "en" => SystemLanguage.English,
            "fr" => SystemLanguage.French,
            "de" => SystemLanguage.German,
            "ru" => SystemLanguage.Russian,
            "es" => SystemLanguage.Spanish,
            "pl" => SystemLanguage.Polish,
            "pt" => SystemLanguage.Portuguese,
            "ja" => SystemLanguage.Japanese,
            "zh" => SystemLanguage.ChineseSimplified,
            "it" => SystemLanguage.Italian,
            _ => SystemLanguage.Unknown,
        };
    }
}
