using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// The types of one kind (vehicles, equipment, infrastructure) read once from an XML list in
    /// Resources, looked up by id.
    /// </summary>
    public static class TypeDatabase<T> where T : class
    {
        private static Dictionary<string, T> types;

        public static T get(string resource, string id, System.Func<T, string> idOf)
        {
            if (types == null)
            {
                List<T> all = (List<T>)new XmlSerializer(typeof(List<T>), new XmlRootAttribute(resource)).Deserialize(new StringReader(Resources.Load<TextAsset>(resource).text));
                types = all.ToDictionary(idOf);
            }
            return id != null && types.TryGetValue(id, out T found) ? found : null;
        }
    }
}
