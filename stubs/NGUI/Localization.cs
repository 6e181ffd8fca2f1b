// Stand-in for the NGUI plug-in's Localization (not the real plug-in): texts from the CSV Resources/Localization.txt, "KEY,English,...".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static List<string> languages;
    static Dictionary<string, List<string>> texts;
    static string current = "English";

    // Switches to the named column of the header; a language the file lacks has no texts.
    public static string language
    {
        get { return current; }
        set { current = value; }
    }

    // The current language's text, or the key itself when it has none.
    public static string Get(string key)
    {
        Load();
        List<string> row;
        int column = languages.IndexOf(current);
        if (key != null && column >= 0 && texts.TryGetValue(key, out row) && column < row.Count && row[column] != "") return row[column];
        return key;
    }

    internal static void ResetState() { texts = null; current = "English"; }

    static void Load()
    {
        if (texts != null) return;
        texts = new Dictionary<string, List<string>>();
        languages = new List<string>();
        var asset = Resources.Load<TextAsset>("Localization");
        if (asset == null) return;
        var rows = ParseCsv(asset.text);
        if (rows.Count == 0) return;
        languages = rows[0].GetRange(1, rows[0].Count - 1);
        for (int i = 1; i < rows.Count; i++)
            if (rows[i].Count > 1 && rows[i][0] != "") texts[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ConvertAll(s => s.Replace("\\n", "\n"));
    }

    // Rows of fields; quoted fields may hold commas, line breaks and doubled quotes.
    static List<List<string>> ParseCsv(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(field.ToString()); field.Clear();
                rows.Add(row); row = new List<string>();
            }
            else field.Append(c);
        }
        if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
        return rows;
    }
}
