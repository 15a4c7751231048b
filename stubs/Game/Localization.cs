// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// The game's text tables.
// Caller-driven behaviour:
//   new Localization() (or the existing Localization.instance): the constructor sets instance; the selected
//     language starts as "English" with an empty English table.
//   AddWord(language, key, value): stores key (a leading "$" is dropped) in that language's table, creating
//     the table if needed; tables survive language switches.
//   SetupLanguage(language): true and selects it when a table for it exists, false otherwise.
//   Localize(text): each "$word" (word = ASCII letters, digits, '_') found in the selected language's table is
//     replaced by its text; anything else is left as it is; null or "" gives "".
//   Localize(text, params string[] words): Localize(text), then "$1", "$2", ... are replaced by
//     words[0], words[1], ... as given, not localized (placeholders "$<n>", 1-based).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

public class Localization
{
    public static Localization instance;
    private readonly Dictionary<string, Dictionary<string, string>> m_languages = new Dictionary<string, Dictionary<string, string>>();
    private string m_language = "English";

    public Localization()
    {
        m_languages["English"] = new Dictionary<string, string>();
        instance = this;
    }

    public void AddWord(string language, string key, string value)
    {
        if (!m_languages.TryGetValue(language, out Dictionary<string, string> table)) m_languages[language] = table = new Dictionary<string, string>();
        table[key.StartsWith("$") ? key.Substring(1) : key] = value ?? "";
    }

    public bool SetupLanguage(string language)
    {
        if (language == null || !m_languages.ContainsKey(language)) return false;
        m_language = language;
        return true;
    }

    public string GetSelectedLanguage() => m_language;

    public string Localize(string text)
    {
        if (string.IsNullOrEmpty(text)) return "";
        if (text.IndexOf('$') < 0 || !m_languages.TryGetValue(m_language, out Dictionary<string, string> table)) return text;
        StringBuilder result = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            int end = i + 1;
            if (text[i] == '$') while (end < text.Length && (char.IsAsciiLetterOrDigit(text[end]) || text[end] == '_')) end++;
            if (text[i] == '$' && end > i + 1 && table.TryGetValue(text.Substring(i + 1, end - i - 1), out string value)) result.Append(value);
            else result.Append(text, i, end - i);
            i = end;
        }
        return result.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string Localize(string text, params string[] words)
    {
        string result = Localize(text);
        if (words == null) return result;
        for (int i = words.Length - 1; i >= 0; i--) result = result.Replace("$" + (i + 1), words[i] ?? "");
        return result;
    }
}
