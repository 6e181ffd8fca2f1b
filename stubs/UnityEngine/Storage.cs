// Stand-in for the Unity engine's PlayerPrefs and Resources (not the real engine): values in a file in Engine.dataPath, data files next to the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    // A key/value file, one "key<TAB>value" a line (escaped), written through on each change.
    internal sealed class ValueFile
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        ValueFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
        }

        // The cached file, reloaded when the data folder changes.
        internal static ValueFile Open(ref ValueFile cache, string fileName)
        {
            string p = Path.Combine(Engine.dataPath, fileName);
            if (cache == null || cache.path != p) cache = new ValueFile(p);
            return cache;
        }

        internal bool Has(string key) { return values.ContainsKey(key); }
        internal string Get(string key) { string v; return values.TryGetValue(key, out v) ? v : null; }

        internal void Set(string key, string value)
        {
            if (value == null) values.Remove(key); else values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)), Encoding.UTF8);
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public static class PlayerPrefs
    {
        internal static ValueFile cache;
        static ValueFile File { get { return ValueFile.Open(ref cache, "PlayerPrefs.txt"); } }

        // Stored as "<type letter>:<value>", so a key read as another type gives the default.
        static string Get(string key, char type)
        {
            string v = File.Get(key);
            return v != null && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
        }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        /// <summary>
        /// Each Set rewrites the whole file at once in this stub; Unity keeps changes in memory
        /// until PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { File.Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { File.Set(key, "s:" + value); }
    }

    public static class Resources
    {
        // Reads Resources/<path>.txt (or another extension) next to the program as a TextAsset.
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Path.Combine(dir, path + ".txt");
            if (!System.IO.File.Exists(file))
            {
                string sub = Path.GetDirectoryName(Path.Combine(dir, path));
                file = Directory.Exists(sub) ? Directory.GetFiles(sub, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
                if (file == null) return null;
            }
            // Every file found comes back as a TextAsset in this stub, whatever its extension;
            // Unity returns an asset of the type the file was imported as, such as a Texture2D for
            // an image.
            return new TextAsset(System.IO.File.ReadAllText(file, Encoding.UTF8)) { name = Path.GetFileName(path) };
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}
