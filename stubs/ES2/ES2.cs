// Stand-in for the Easy Save 2 plug-in (not the real plug-in): values kept in ES2.txt in Engine.dataPath, written through on each save.
using System;
using System.Globalization;
using ES2Types;
using UnityEngine;

namespace ES2Types
{
    // Turns the saved types (int, bool, string, float) into tagged text and back.
    public static class ES2Value
    {
        public static string Write(object value)
        {
            if (value is string s) return "string:" + s;
            if (value is bool b) return "bool:" + (b ? "1" : "0");
            if (value is int i) return "int:" + i.ToString(CultureInfo.InvariantCulture);
            if (value is float f) return "float:" + f.ToString("R", CultureInfo.InvariantCulture);
            // This stub saves only strings, bools, ints and floats and throws on any other type,
            // while Easy Save 2 also saves types such as arrays, lists and Vector3.
            throw new NotSupportedException("ES2 cannot save a " + (value == null ? "null" : value.GetType().Name));
        }

        public static object Read(string text, Type type)
        {
            string v = text.Substring(text.IndexOf(':') + 1);
            if (type == typeof(string)) return v;
            if (type == typeof(bool)) return v == "1";
            if (type == typeof(int)) return int.Parse(v, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(v, CultureInfo.InvariantCulture);
            throw new NotSupportedException("ES2 cannot load a " + type.Name);
        }
    }
}

public static class ES2
{
    internal static ValueFile cache;
    static ValueFile File { get { return ValueFile.Open(ref cache, "ES2.txt"); } }

    public static void Save<T>(T value, string key) { File.Set(key, ES2Value.Write(value)); }

    public static T Load<T>(string key)
    {
        string text = File.Get(key);
        if (text == null) throw new InvalidOperationException("ES2: no data saved under the key '" + key + "'");
        return (T)ES2Value.Read(text, typeof(T));
    }

    public static bool Exists(string key) { return File.Has(key); }
}
