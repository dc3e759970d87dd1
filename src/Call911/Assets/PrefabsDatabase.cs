using System;
using System.Collections.Generic;
using UnityEngine;
using Call911.General;

namespace Call911.Assets
{
    /// <summary>
    /// Makes objects from the prefabs the scene registers by name. A prefab is the code that
    /// builds its object.
    /// </summary>
    public class PrefabsDatabase : Singleton<PrefabsDatabase>
    {
        public Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        public GameObject Spawn(string prefabName)
        {
            GameObject spawned = prefabs[prefabName]();
            spawned.name = prefabName;
            return spawned;
        }

        public void Despawn(GameObject spawned)
        {
            Destroy(spawned);
        }
    }
}
