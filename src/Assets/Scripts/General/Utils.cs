/*
 * Formats a key for log messages, replacing an empty key with a visible placeholder and returning
 * any other value unchanged.
 */
using System;

namespace Assets.Scripts.General
{
    class Utils
    {
        public static string checkKey(string key)
        {
            if(string.Empty.Equals(key))
            {
                return "(empty key/ID)";
            }
            return key;
        }
    }
}
