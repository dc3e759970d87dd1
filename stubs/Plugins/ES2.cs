// Stand-in for Easy Save 2 (ES2), reading only. An identifier such as
// "settings.json?tag=isShowBundleMessage" names a file under Application.persistentDataPath and a
// tag in it; the file holds one "tag=value" line per tag.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class ES2
{
    /// <summary>
    /// True when the file exists and, if a tag is named, holds it.
    /// </summary>
    public static bool Exists(string identifier)
    {
        string path = Locate(identifier, out string tag);
        return File.Exists(path) && (tag == null || Find(path, tag) != null);
    }

    /// <summary>
    /// The tag's value (the whole file when no tag is named), converted to T with the invariant
    /// culture. Throws when the file or tag is missing.
    /// </summary>
    public static T Load<T>(string identifier)
    {
        string path = Locate(identifier, out string tag);
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("ES2: no file " + path, path);
        }
        string value = tag == null ? File.ReadAllText(path) : Find(path, tag);
        if (value == null)
        {
            throw new ArgumentException("ES2: no tag '" + tag + "' in " + path);
        }
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    private static string Locate(string identifier, out string tag)
    {
        int query = identifier.IndexOf('?');
        tag = null;
        if (query >= 0)
        {
            foreach (string part in identifier.Substring(query + 1).Split('&'))
            {
                if (part.StartsWith("tag=", StringComparison.Ordinal))
                {
                    tag = part.Substring(4);
                }
            }
        }
        return Path.Combine(Application.persistentDataPath, query < 0 ? identifier : identifier.Substring(0, query));
    }

    private static string Find(string path, string tag)
    {
        foreach (string line in File.ReadLines(path))
        {
            int equals = line.IndexOf('=');
            if (equals >= 0 && line.Substring(0, equals) == tag)
            {
                return line.Substring(equals + 1);
            }
        }
        return null;
    }
}
