// Stand-in for the Localization Editor plug-in (LocalizationEditor). The string table of the
// current language is Resources/Localization/<language>.txt: one "key=value" line per string, "\n"
// in a value for a newline, blank lines and lines starting with "#" ignored.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LocalizationEditor
{
    public static class LEManager
    {
        private static Dictionary<string, string> table = new Dictionary<string, string>();
        private static string loadedSet;

        /// <summary>
        /// The language code, such as "en-US".
        /// </summary>
        public static string CurrentLocSet { get; set; } = "en-US";

        /// <summary>
        /// The string for the key in the current language, or the key itself when there is none.
        /// </summary>
        public static string Get(string key)
        {
            return key != null && Table().TryGetValue(key, out string value) ? value : key;
        }

        public static string GetLocString(string key)
        {
            return Get(key);
        }

        /// <summary>
        /// Loaded once per language; a missing table is empty and is looked for again next time.
        /// </summary>
        private static Dictionary<string, string> Table()
        {
            if (loadedSet == CurrentLocSet)
            {
                return table;
            }
            table = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Localization/" + CurrentLocSet);
            if (asset == null)
            {
                loadedSet = null;
                return table;
            }
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int equals = line.IndexOf('=');
                if (line.Trim().Length == 0 || line.StartsWith("#") || equals < 0)
                {
                    continue;
                }
                table[line.Substring(0, equals)] = line.Substring(equals + 1).Replace("\\n", "\n");
            }
            loadedSet = CurrentLocSet;
            return table;
        }
    }

    /// <summary>
    /// Puts the localized string into the Text on the same object when it starts.
    /// </summary>
    public class LELocalize : MonoBehaviour
    {
        public string localized_string_key;

        private void Start()
        {
            Text text = GetComponent<Text>();
            if (text != null && localized_string_key != null)
            {
                text.text = LEManager.Get(localized_string_key);
            }
        }
    }
}
