// Stand-in for I2 Localization (I2.Loc.LocalizationManager): languages and term translations read
// from the game's data file Localization/Languages.csv beside the program (header
// "Term,English,Spanish,..." then one line a term; fields may be double-quoted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> s_languages;
        static Dictionary<string, List<string>> s_terms;
        static string s_current = string.Empty;

        /// <summary>The header's language names; empty when the data file is missing.</summary>
        public static List<string> GetAllLanguages()
        {
            Load();
            return new List<string>(s_languages);
        }

        /// <summary>Starts as the first language; only a known language can be set.</summary>
        public static string CurrentLanguage
        {
            get { Load(); return s_current; }
            set { Load(); if (s_languages.Contains(value)) s_current = value; }
        }

        /// <summary>The term in the current language; the term itself when it has none.</summary>
        public static string GetTermTranslation(string term)
        {
            Load();
            List<string> row;
            int column = s_languages.IndexOf(s_current) + 1;
            if (term != null && s_terms.TryGetValue(term, out row) && column > 0 && column < row.Count && row[column].Length > 0)
                return row[column];
            return term;
        }

        static void Load()
        {
            if (s_languages != null)
                return;
            s_languages = new List<string>();
            s_terms = new Dictionary<string, List<string>>();
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", "Languages.csv");
            if (!File.Exists(path))
                return;
            bool header = true;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0)
                    continue;
                List<string> fields = Split(line);
                if (header)
                    s_languages.AddRange(fields.GetRange(1, fields.Count - 1));
                else
                    s_terms[fields[0]] = fields;
                header = false;
            }
            if (s_languages.Count > 0)
                s_current = s_languages[0];
        }

        // One CSV line; "" inside a quoted field is a quote.
        static List<string> Split(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    field.Append(line[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
