// Stand-in for Unity's assets (UnityEngine): Sprite, Texture2D, AudioClip and TextAsset hold state only
// (no picture or sound); Resources reads Assets/Resources/<path>; AssetBundle is a zip file whose entries
// are matched by name with or without extension; AudioSource plays by printing and timing its clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Loads files from the Resources folder or from a zip-based bundle and turns their bytes into
    /// asset objects by extension and requested type, reading only sizes and lengths from PNG and
    /// WAV headers.
    /// </summary>
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Every pixel reads as white here, while Unity returns the texture's stored colour.
        /// </summary>
        public Color GetPixel(int x, int y) => Color.white;

        /// <summary>Reads the size from a PNG header; other bytes give a 2x2 blank texture.</summary>
        internal static Texture2D FromBytes(string name, byte[] data)
        {
            bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            // Only a PNG's size is read, so a JPG reports 2x2, while Unity gives its real size.
            int w = png ? (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19] : 2;
            int h = png ? (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23] : 2;
            return new Texture2D(w, h) { name = name };
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>The length comes from a WAV header; anything else is 0 seconds long.</summary>
        internal static AudioClip FromBytes(string name, byte[] data)
        {
            float length = 0;
            if (data.Length >= 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
            {
                int byteRate = BitConverter.ToInt32(data, 28);
                int size = BitConverter.ToInt32(data, 40);
                length = byteRate > 0 ? (float)size / byteRate : 0;
            }
            return new AudioClip { name = name, length = length };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }

        public override string ToString() => text;
    }

    /// <summary>Turns a file's bytes into the asset type asked for.</summary>
    internal static class AssetReader
    {
        internal static Object Read(string fileName, byte[] data, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".prefab")
            {
                GameObject prefab = Layout.Build(Encoding.UTF8.GetString(data), null);
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(type);
            }
            if (ext == ".wav" || type == typeof(AudioClip))
            {
                return AudioClip.FromBytes(name, data);
            }
            if (ext == ".png" || ext == ".jpg" || type == typeof(Sprite) || type == typeof(Texture2D))
            {
                Texture2D texture = Texture2D.FromBytes(name, data);
                return type == typeof(Texture2D) ? texture : new Sprite { name = name, texture = texture };
            }
            return new TextAsset { name = name, text = Encoding.UTF8.GetString(data) };
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object cached) && cached != null)
            {
                return cached;
            }
            string full = Path.Combine(Engine.AssetsPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full)) : null;
            if (file == null)
            {
                return null;
            }
            Object asset = AssetReader.Read(file, File.ReadAllBytes(file), type);
            cache[(path, type)] = asset;
            return asset;
        }
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

        /// <summary>Null for a missing or unreadable file.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Length > 0 || e.Name != ""))
                    {
                        using var stream = new MemoryStream();
                        entry.Open().CopyTo(stream);
                        bundle.entries[entry.Name] = stream.ToArray();
                    }
                }
                // A second load of the same file is added again here, while Unity refuses it with
                // an error and returns null as long as the first is loaded.
                loaded.Add(bundle);
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToList();

        public T LoadAsset<T>(string name) where T : Object
        {
            string key = entries.Keys.FirstOrDefault(k => k == name) ?? entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == name);
            return key == null ? null : (T)AssetReader.Read(key, entries[key], typeof(T));
        }

        /// <summary>Destroys the bundle; it then compares equal to null.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            // The argument is ignored here, while in Unity, true also destroys the assets loaded
            // from the bundle.
            loaded.Remove(this);
            destroyed = true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Only stored here: nothing plays the clip when the object wakes, unlike Unity.
        /// </summary>
        public bool playOnAwake = true;
        public bool loop;
        private float startTime = -1;

        public bool isPlaying => startTime >= 0 && clip != null && (loop || Time.time - startTime < clip.length);

        public void Play()
        {
            startTime = Time.time;
            Debug.Log("[audio] play " + (clip == null ? "(no clip)" : clip.name));
        }

        public void Stop()
        {
            startTime = -1;
        }
    }
}
